// Stand-in for the B3 framework (the maker's CQRS core, which no registry serves): commands, events,
// aggregates and the factory that rebuilds an aggregate by replaying its stored events.
using System.Reflection;
using System.Runtime.ExceptionServices;
using B3.CQRS.Core.CQRS;
using B3.CQRS.Core.EventStore;

namespace B3.CQRS.Core.Base;

public abstract class DomainCommand
{
    public Guid ID { get; set; }
    public Guid AggregateID { get; set; }
    public string CreatedBy { get; set; }
    public DateTime Created { get; set; }
}

public abstract class DomainEvent
{
    public Guid ID { get; set; }
    public Guid AggregateID { get; set; }
    public string CreatedBy { get; set; }
    public DateTime Created { get; set; }
}

/// <summary>
/// An aggregate that only takes the commands and events it declares through IHandleCommand and
/// IApplyEvent; anything else throws.
/// </summary>
public abstract class StrictAggregate
{
    public Guid AggregateID { get; set; }

    public IEnumerable<DomainEvent> HandleCommand(DomainCommand command)
        => (IEnumerable<DomainEvent>)Invoke(typeof(IHandleCommand<>), this, command);

    public void ApplyEvent(DomainEvent e)
    {
        AggregateID = e.AggregateID;
        Invoke(typeof(IApplyEvent<>), this, e);
    }

    /// <summary>
    /// Calls the one method of <paramref name="openInterface"/> closed over the message's type, as the
    /// target implements it; what that method throws reaches the caller as thrown.
    /// </summary>
    internal static object Invoke(Type openInterface, object target, object message, params object[] more)
    {
        var closed = openInterface.MakeGenericType(message.GetType());
        if (!closed.IsInstanceOfType(target))
            throw new InvalidOperationException($"{target.GetType().Name} does not take {message.GetType().Name}.");
        try
        {
            return closed.GetMethods()[0].Invoke(target, [message, .. more]);
        }
        catch (TargetInvocationException ex) when (ex.InnerException != null)
        {
            ExceptionDispatchInfo.Throw(ex.InnerException);
            throw;
        }
    }
}

public abstract class StrictAggregate<T> : StrictAggregate where T : StrictAggregate<T>
{
}

public static class AggregateFactory
{
    public static async Task<T> GetHydratedAggregate<T>(Guid aggregateID, string tenantCode, IEventStore eventStore,
        IServiceProvider serviceProvider, CancellationToken cancellationToken) where T : StrictAggregate<T>, new()
        => (await GetHydratedAggregateWithLastEvent<T>(aggregateID, tenantCode, eventStore, serviceProvider, cancellationToken)).Item1;

    public static async Task<(T, DomainEvent?)> GetHydratedAggregateWithLastEvent<T>(Guid aggregateID, string tenantCode,
        IEventStore eventStore, IServiceProvider serviceProvider, CancellationToken cancellationToken) where T : StrictAggregate<T>, new()
    {
        var aggregate = new T();
        var last = await Replay(aggregate, aggregateID, tenantCode, eventStore, cancellationToken);
        return (aggregate, last);
    }

    internal static async Task<DomainEvent?> Replay(StrictAggregate aggregate, Guid aggregateID, string tenantCode,
        IEventStore eventStore, CancellationToken cancellationToken)
    {
        DomainEvent? last = null;
        foreach (var e in await eventStore.GetEvents(tenantCode, aggregate.GetType().Name, aggregateID, cancellationToken))
        {
            aggregate.ApplyEvent(e);
            last = e;
        }
        return last;
    }
}
