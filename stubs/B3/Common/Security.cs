// Stand-in for the B3 framework (the maker's service infrastructure, which no registry serves): the
// settings of a service that checks an API key.
namespace B3.ServiceInfrastructure.Security;

public interface IAPIKeyConfig
{
    string APIKey { get; }
}
