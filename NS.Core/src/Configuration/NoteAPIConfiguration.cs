/*
 * Holds the API service settings: a fixed service name, a debug flag, event-store and read-model
 * store choices, a route prefix and an API key.
 */
using B3.ServiceInfrastructure.Security;

namespace NS.Core.Configuration;

public class NoteAPIConfiguration : IAPIKeyConfig
{
    public string ServiceName
    {
        get => "b3ns2-api";
    }

    public bool DebugMode { get; set; }

    public string EventStoreType { get; set; }

    public string APIRoutePrefix { get; set; }

    /// <summary>
    /// Defaults to false, so authorization stays required unless configuration sets this.
    /// </summary>
    public bool DisableAuthorizationRequirement { get; set; } = false;

    public string ReadModelDatabaseType { get; set; }

    public string ReadModelDataStoreTag { get; set; }
    public string APIKey { get; set; }
}
