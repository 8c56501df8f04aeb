// Stand-in for the B3 framework (the maker's CQRS core, which no registry serves): the handler
// interfaces and the dispatcher that runs a command through its aggregate, stores the events and
// hands them to the subscribers registered for the tenant.
using B3.Common.Logging;
using B3.CQRS.Core.Base;
using B3.CQRS.Core.EventStore;
using B3.CQRS.Core.ReadModel;

namespace B3.CQRS.Core.CQRS;

public interface IHandleCommand<in TCommand> where TCommand : DomainCommand
{
    IEnumerable<DomainEvent> Handle(TCommand c);
}

public interface IApplyEvent<in TEvent> where TEvent : DomainEvent
{
    void Apply(TEvent e);
}

public interface IMessageDispatcher
{
    /// <summary>
    /// addToWriteQueue is accepted for the callers that pass it; subscribers always run before the
    /// returned task completes.
    /// </summary>
    Task SendCommand(DomainCommand command, string tenantCode, CancellationToken cancellationToken = default,
        bool addToWriteQueue = false);
}

public sealed class MessageDispatcher : IMessageDispatcher
{
    private readonly IEventStore _eventStore;
    private readonly IEventLogger _eventLogger;
    private readonly Dictionary<Type, Type> _aggregateTypeByCommand = new();
    private readonly Dictionary<(string, Type), List<object>> _subscribers = new();
    private readonly SemaphoreSlim _oneCommandAtATime = new(1, 1);

    public MessageDispatcher(IEventStore eventStore, IEventLogger eventLogger)
    {
        _eventStore = eventStore;
        _eventLogger = eventLogger;
    }

    public void ScanInstanceForCommandHandlers(StrictAggregate aggregate)
    {
        foreach (var commandType in GenericArguments(aggregate, typeof(IHandleCommand<>)))
            _aggregateTypeByCommand[commandType] = aggregate.GetType();
    }

    public void ScanInstanceForSubscribersPerTenantList(object subscriber, string[] tenantCodes)
    {
        foreach (var eventType in GenericArguments(subscriber, typeof(ISubscribeToAsync<>)))
        foreach (var tenantCode in tenantCodes)
        {
            if (!_subscribers.TryGetValue((tenantCode, eventType), out var list))
                _subscribers[(tenantCode, eventType)] = list = new List<object>();
            list.Add(subscriber);
        }
    }

    public async Task SendCommand(DomainCommand command, string tenantCode, CancellationToken cancellationToken = default,
        bool addToWriteQueue = false)
    {
        if (!_aggregateTypeByCommand.TryGetValue(command.GetType(), out var aggregateType))
            throw new InvalidOperationException($"No aggregate handles {command.GetType().Name}.");

        // One command at a time, so two commands on one aggregate never replay the same events.
        await _oneCommandAtATime.WaitAsync(cancellationToken);
        var aggregate = (StrictAggregate)Activator.CreateInstance(aggregateType)!;
        List<DomainEvent> events;
        try
        {
            await AggregateFactory.Replay(aggregate, command.AggregateID, tenantCode, _eventStore, cancellationToken);

            // Handle yields lazily: a throwing handler stops here, before anything is stored.
            events = aggregate.HandleCommand(command).ToList();
            await _eventStore.SaveEvents(tenantCode, aggregateType.Name, command.AggregateID, events, cancellationToken);
        }
        finally
        {
            _oneCommandAtATime.Release();
        }

        foreach (var e in events)
        {
            aggregate.ApplyEvent(e);
            if (!_subscribers.TryGetValue((tenantCode, e.GetType()), out var subscribers)) continue;
            foreach (var subscriber in subscribers)
                await (Task)StrictAggregate.Invoke(typeof(ISubscribeToAsync<>), subscriber, e, tenantCode);
        }
    }

    private static IEnumerable<Type> GenericArguments(object instance, Type openInterface)
        => instance.GetType().GetInterfaces()
            .Where(i => i.IsGenericType && i.GetGenericTypeDefinition() == openInterface)
            .Select(i => i.GetGenericArguments()[0]);
}
