/*
 * Sends the create-mark-for-notable-thing command to a remote service as a JSON POST under the
 * tenant's route, and turns a non-success status into a logged, thrown GeneralServiceException.
 * The body of a successful response is not read.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using B3.Common.ErrorHandling.Exceptions;
using B3.Common.Logging;
using B3.Common.OtherExtensions;
using NS.Core.Domain.Mark.Commands;

namespace NS.UI.DataAccess.Commands
{

    public interface IMarkCommands
    {
        Task SendCreateMarkForNotableThingCommand(string tenantCode, CreateMarkForNotableThing createMarkForNotableThing);
    }

    public class MarkCommands : IMarkCommands
    {
        readonly HttpClient _httpClient;
        readonly IEventLogger _eventLogger;

        public MarkCommands(HttpClient httpClient, IEventLogger eventLogger)
        {
            _httpClient = httpClient;
            _eventLogger = eventLogger;
        }

        public async Task SendCreateMarkForNotableThingCommand(string tenantCode, CreateMarkForNotableThing createMarkForNotableThing)
        {
            var jsonContent = createMarkForNotableThing.ToJson();

            // The path is relative, so the injected HttpClient must have a BaseAddress set or
            // PostAsync throws InvalidOperationException.
            var httpResponse = await _httpClient.PostAsync($"MarkCommands/{tenantCode}/CreateMarkForNotableThing", new StringContent(jsonContent, Encoding.UTF8, "application/json"));
            if (!httpResponse.IsSuccessStatusCode)
            {
                // The same exception instance is logged with the tenant code and then thrown, so
                // callers receive exactly what the log recorded.
                var serviceException = new GeneralServiceException(httpResponse, "save the mark record", "Please check the form and try again.");
                _eventLogger.AddToErrorLog(serviceException, LogMetaData.Create(tenantCode));
                throw serviceException;
            }
        }
    }
}
