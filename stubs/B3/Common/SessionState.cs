// Stand-in for the B3 framework (the maker's session state, which no registry serves): the active
// tenant of the signed-in user, and the records its signatures name.
namespace B3.Common.SessionState
{
    public interface IUserSessionState
    {
        Task<string> GetActiveTenantCode();
        Task SetActiveTenant(string tenantCode);
    }
}

namespace B3.Common.Tenancy
{
    public class Tenant
    {
        public string Code { get; set; }
    }

    public class DataStoreConfiguration
    {
        public string Name { get; set; }
    }
}

namespace B3.Common.Identity
{
    public class UserInfo
    {
    }
}
