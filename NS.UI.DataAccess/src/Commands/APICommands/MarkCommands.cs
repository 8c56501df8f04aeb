using B3.Common.ErrorHandling.Exceptions;
using B3.Common.Logging;
using B3.Common.OtherExtensions;
using NS.Core.Domain.Mark.Commands;


namespace NS.UI.DataAccess.Commands.APICommands
{

    /// <summary>
    /// Posts mark commands to the remote service and logs, then rethrows, any non-success response.
    /// </summary>
    public class MarkCommands : IMarkAPICommands
    {
        private readonly HttpClient _httpClient;
        private readonly IEventLogger _eventLogger;

        public MarkCommands(HttpClient httpClient, IEventLogger eventLogger)
        {
            _httpClient = httpClient;
            _eventLogger = eventLogger;
        }

        /// <summary>
        ///     Sends the create mark for notable thing command.
        /// </summary>
        public async Task SendCreateMarkForNotableThingCommand(string tenantCode, CreateMarkForNotableThing createMarkForNotableThing)
        {
            var markJson = createMarkForNotableThing.ToJson();
            var result = await _httpClient.PostAsync($"MarkCommands/{tenantCode}/CreateMarkForNotableThing",
                new StringContent(markJson, System.Text.Encoding.UTF8, "application/json"));

            // Any non-2xx status is treated as failure; the response body is passed to the
            // exception for the user-facing message.
            if (!result.IsSuccessStatusCode)
            {
                var ex = new GeneralServiceException(result, "save the mark record", "Please check the form and try again.");
                _eventLogger.AddToErrorLog(ex, LogMetaData.Create(tenantCode)); //Exceptions propogate to the front end so the ErrorMessageTitle and Message is sent back to the end user to help them 
                throw ex;
            }
        }
    }
}
