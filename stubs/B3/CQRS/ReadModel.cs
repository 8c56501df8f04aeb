// Stand-in for the B3 framework (the maker's CQRS core, which no registry serves): the interface of
// an event subscriber that keeps a read model per tenant.
using B3.CQRS.Core.Base;

namespace B3.CQRS.Core.ReadModel;

public interface ISubscribeToAsync<in TEvent> where TEvent : DomainEvent
{
    Task Apply(TEvent e, string tenantCode);
}
