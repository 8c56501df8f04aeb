// Stand-in for the B3 framework (the maker's event store, which no registry serves): events kept in
// memory per tenant and aggregate, each stored as JSON so a later change to a replayed object never
// alters the stored event.
using B3.CQRS.Core.Base;
using Newtonsoft.Json;

namespace B3.CQRS.Core.EventStore;

public interface IEventStore
{
    Task<IEnumerable<DomainEvent>> GetEvents(string tenantCode, Guid aggregateID, CancellationToken cancellationToken = default);
    Task SaveEvents(string tenantCode, Guid aggregateID, IEnumerable<DomainEvent> events, CancellationToken cancellationToken = default);
}

public sealed class InMemoryEventStore : IEventStore
{
    private readonly Dictionary<(string, Guid), List<(Type Type, string Json)>> _streams = new();

    public Task<IEnumerable<DomainEvent>> GetEvents(string tenantCode, Guid aggregateID, CancellationToken cancellationToken = default)
    {
        lock (_streams)
        {
            var stored = _streams.TryGetValue((tenantCode, aggregateID), out var list) ? list.ToList() : [];
            return Task.FromResult<IEnumerable<DomainEvent>>(stored.Select(q => (DomainEvent)JsonConvert.DeserializeObject(q.Json, q.Type)!).ToList());
        }
    }

    public Task SaveEvents(string tenantCode, Guid aggregateID, IEnumerable<DomainEvent> events, CancellationToken cancellationToken = default)
    {
        lock (_streams)
        {
            if (!_streams.TryGetValue((tenantCode, aggregateID), out var list))
                _streams[(tenantCode, aggregateID)] = list = new();
            list.AddRange(events.Select(e => (e.GetType(), JsonConvert.SerializeObject(e))));
        }
        return Task.CompletedTask;
    }
}
