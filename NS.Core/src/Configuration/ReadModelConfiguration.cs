/*
 * Plain settable implementation of IReadModelConfiguration that holds the event type array.
 */
namespace NS.Core.Configuration;

public class ReadModelConfiguration : IReadModelConfiguration
{
    public string[] EventTypes { get; set; }
}
