// Stand-in for the B3 framework (the maker's event store, which no registry serves): events kept in
// memory per tenant, aggregate type and aggregate ID (a mark and its note stream share one ID), each
// stored as JSON so a later change to a replayed object never alters the stored event.
using B3.CQRS.Core.Base;
using Newtonsoft.Json;

namespace B3.CQRS.Core.EventStore;

public interface IEventStore
{
    Task<IEnumerable<DomainEvent>> GetEvents(string tenantCode, string aggregateType, Guid aggregateID, CancellationToken cancellationToken = default);
    Task SaveEvents(string tenantCode, string aggregateType, Guid aggregateID, IEnumerable<DomainEvent> events, CancellationToken cancellationToken = default);
}

public sealed class InMemoryEventStore : IEventStore
{
    private readonly Dictionary<(string, string, Guid), List<(Type Type, string Json)>> _streams = new();

    public Task<IEnumerable<DomainEvent>> GetEvents(string tenantCode, string aggregateType, Guid aggregateID, CancellationToken cancellationToken = default)
    {
        lock (_streams)
        {
            var stored = _streams.TryGetValue((tenantCode, aggregateType, aggregateID), out var list) ? list.ToList() : [];
            return Task.FromResult<IEnumerable<DomainEvent>>(stored.Select(q => (DomainEvent)JsonConvert.DeserializeObject(q.Json, q.Type)!).ToList());
        }
    }

    public Task SaveEvents(string tenantCode, string aggregateType, Guid aggregateID, IEnumerable<DomainEvent> events, CancellationToken cancellationToken = default)
    {
        lock (_streams)
        {
            if (!_streams.TryGetValue((tenantCode, aggregateType, aggregateID), out var list))
                _streams[(tenantCode, aggregateType, aggregateID)] = list = new();
            list.AddRange(events.Select(e => (e.GetType(), JsonConvert.SerializeObject(e))));
        }
        return Task.CompletedTask;
    }
}
