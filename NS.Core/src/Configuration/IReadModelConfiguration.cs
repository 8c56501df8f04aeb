/*
 * Exposes a settable array of event type strings for read-model configuration.
 */
namespace NS.Core.Configuration;

public interface IReadModelConfiguration
{
    string[] EventTypes { get; set; }
}
