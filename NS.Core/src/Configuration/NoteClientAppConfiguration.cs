/*
 * Holds client settings: a fixed service name and time zone, an operation timeout, an API key and
 * the API address.
 */
using System.ComponentModel.DataAnnotations;

namespace NS.Core.Configuration;

public class NoteClientAppConfiguration
{
    public string ServiceName
    {
        get => "notestream";
    }

    public TimeSpan OperationTimeout { get; set; }

    /// <summary>
    /// When DataAnnotations validation runs, it rejects a missing or malformed URL here.
    /// </summary>
    [Required]
    [Url]
    public string NoteStreamAPIURL { get; set; }

    public string APIKey { get; set; }

    public string TimeZoneName
    {
        get => "Pacific/Honolulu";
    }

    /// <summary>
    /// Starts as true unless configuration overrides it.
    /// </summary>
    public bool DebugMode { get; set; } = true;
}
