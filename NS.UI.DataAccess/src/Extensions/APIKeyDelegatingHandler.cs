/*
 * Attaches the configured API key to outgoing HTTP requests as an X-API-Key header, then passes
 * each request to the next handler.
 */
using Microsoft.Extensions.Options;
using NS.Core.Configuration;

namespace NS.UI.DataAccess.Extensions;

public class APIKeyDelegatingHandler: DelegatingHandler
{
    private readonly IOptionsMonitor<NoteClientAppConfiguration> _config;

    public APIKeyDelegatingHandler(IOptionsMonitor<NoteClientAppConfiguration> config)
    {
        _config = config;
    }
    protected override Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
    {
        // Read on every send, so a changed key applies to the next request; a blank key means no
        // header is added.
        string key = _config.CurrentValue.APIKey;

        if (!string.IsNullOrWhiteSpace(key))
        {
            request.Headers.Add("X-API-Key", key);
        }
        return base.SendAsync(request, cancellationToken);
    }
}
