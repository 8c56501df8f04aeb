/*
 * Fetches a group's notable things from an HTTP service and turns failure responses into logged
 * service exceptions. GetGroupThings builds a tenant-relative path, which relies on the injected
 * HttpClient having a base address, and sends a GET. It reads the body before checking the status,
 * so the body can be quoted on failure. On success it deserializes the JSON array; otherwise
 * QueryHelpers builds the exception, which is logged with the tenant code and thrown.
 */
using B3.Common.ErrorHandling;
using B3.Common.ErrorHandling.Exceptions;
using B3.Common.Logging;
using NS.Core.Model;
using Newtonsoft.Json;
using System.Net.Http;

namespace NS.UI.DataAccess.Queries
{
    public interface IGroupThingQueries
    {
        Task<NotableThing[]> GetGroupThings(string tenantCode, Guid groupID);
    }

    public class GroupThingQueries : IGroupThingQueries
    {
        private readonly HttpClient _httpClient;
        private readonly IErrorLogger _errorLogger;

        public GroupThingQueries(
            HttpClient httpClient,
            IErrorLogger errorLogger
        )
        {
            _httpClient = httpClient;
            _errorLogger = errorLogger;
        }

        public async Task<NotableThing[]> GetGroupThings(string tenantCode, Guid groupID)
        {
            // For tenant code "t1" and group ID g, the path is t1/group/g/thing.
            var requestUri = $"{tenantCode}/group/{groupID}/thing";

            var request = new HttpRequestMessage(HttpMethod.Get, requestUri);

            var response = await _httpClient.SendAsync(request);
            var responseBody = await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                var ex = QueryHelpers.CreateServiceException(
                    response,
                    responseBody,
                    $"retrieve things for group {groupID}");

                _errorLogger.AddToErrorLog(
                    ex,
                    $"GET {requestUri} returned {(int)response.StatusCode} {response.StatusCode}. Response: {responseBody}",
                    LogMetaData.Create(tenantCode));
                throw ex;
            }

            // The null-forgiving operator only silences the compiler, so a body of literal JSON
            // null still returns null.
            return JsonConvert.DeserializeObject<NotableThing[]>(responseBody)!;
        }
    }

    internal static class QueryHelpers
    {
        internal static GeneralServiceException CreateServiceException(
            HttpResponseMessage response,
            string responseBody,
            string shortDescription)
        {
            var statusLine = $"{(int)response.StatusCode} {response.StatusCode}";

            // The dependency name is the sent request's URI, or "unknown" when the response
            // carries no request.
            var dependencyName = response.RequestMessage?.RequestUri?.ToString() ?? "unknown";

            return new GeneralServiceException(
                $"Could not {shortDescription}. Server returned {statusLine}.",
                $"Response body: {(string.IsNullOrWhiteSpace(responseBody) ? "(empty)" : responseBody)}",
                $"Try again",
                dependencyName,
                null);
        }
    }
}
