/*
 * Upserts a notable-thing view model by POSTing its JSON to NotableThing/{tenantCode}. On failure
 * the response body is logged as an exception message with the tenant code, and the response is
 * then passed to EnsureSuccessStatusCodeOrThrowServiceException.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using B3.Common.ErrorHandling;
using B3.Common.Logging;
using NS.UI.DataAccess.Cache.ViewModels;
using B3.Common.OtherExtensions;

namespace NS.UI.DataAccess.Commands
{

    public interface INotableThingCommands
    {
        Task Upsert(string tenantCode, NoteThingViewModel notableThing);
    }

    public class NotableThingCommands : INotableThingCommands
    {
        readonly HttpClient _httpClient;
        readonly IEventLogger _eventLogger;

        public NotableThingCommands(HttpClient httpClient, IEventLogger eventLogger)
        {
            _httpClient = httpClient;
            _eventLogger = eventLogger;
        }

        public async Task Upsert(string tenantCode, NoteThingViewModel notableThing)
        {
            var httpContent = new StringContent(notableThing.ToJson(), Encoding.UTF8, "application/json");
            var httpResponse = await _httpClient.PostAsync($"NotableThing/{tenantCode}", httpContent);
            if (!httpResponse.IsSuccessStatusCode)
            {
                // The body is read and logged first, so the server's failure text reaches the
                // error log before the extension call at the end runs on the same response.
                var fail = await httpResponse.Content.ReadAsStringAsync();

                _eventLogger.AddToErrorLog(new Exception(fail), LogMetaData.Create(tenantCode));
            }

            await httpResponse.EnsureSuccessStatusCodeOrThrowServiceException();
        }
    }
}
