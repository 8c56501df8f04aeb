/*
 * A pipeline handler that adds the X-API-Key header from configuration to each outgoing request
 * before passing it on. The key is read from the options monitor's current value on every send, so
 * reloaded configuration applies to later requests. When the key is blank, it logs a warning and
 * forwards the request unchanged.
 */
using B3.Common.Logging;
using NS.Core.Configuration;
using Microsoft.Extensions.Options;

namespace NS.UI.DataAccess.Extensions
{
    public class NoteStreamAPIKeyDelegatingHandler : DelegatingHandler
    {
        private readonly IOptionsMonitor<NoteClientAppConfiguration> _config;
        private readonly IErrorLogger _errorLogger;

        public NoteStreamAPIKeyDelegatingHandler(
            IOptionsMonitor<NoteClientAppConfiguration> config,
            IErrorLogger errorLogger)
        {
            _config = config;
            _errorLogger = errorLogger;
        }

        protected override Task<HttpResponseMessage> SendAsync(
            HttpRequestMessage request, CancellationToken cancellationToken)
        {
            var apiKey = _config.CurrentValue.APIKey;

            if (!string.IsNullOrWhiteSpace(apiKey))
            {
                // Remove first so only one value is sent, because Headers.Add appends and a key
                // already set by the caller would go out twice.
                request.Headers.Remove("X-API-Key");
                request.Headers.Add("X-API-Key", apiKey);
            }
            else
            {
                _errorLogger.AddWarningToErrorLog(
                    $"NoteStreamAPIKeyDelegatingHandler: No APIKey configured in NoteClientAppConfiguration. Request to {request.RequestUri} will not have an X-API-Key header.",
                    LogMetaData.None);
            }

            return base.SendAsync(request, cancellationToken);
        }
    }
}
