/*
 * Fetches groups from the tenant's group routes of the HTTP API. GetGroup and GetGroups parse the
 * string body with Newtonsoft. OurGroups, and UserGroups through it, pass the response to
 * ProcessCollectionResponseOrThrowServiceException, which maps the status code to a value, a null
 * or an exception. GetGroups is virtual, and a subclass overrides it to consult an offline cache.
 */
using System.Net.Http;
using Newtonsoft.Json;
using NS.Core.Model;
using System.Threading.Tasks;
using System.Net;
using System.Net.Http.Json;
using B3.Common.ErrorHandling;
using B3.Common.Logging;
using NS.API.Core.Model;
using NS.UI.DataAccess.Queries.Results;

namespace NS.UI.DataAccess.Queries
{
    public class GroupQueries: IGroupQueries
    {
        private readonly HttpClient _httpClient;
        private readonly IEventLogger _eventLogger;

        
        /// <summary>
        /// This constructor leaves _eventLogger null. It is the one the offline-support subclass
        /// calls.
        /// </summary>
        public GroupQueries(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }


        public GroupQueries(HttpClient httpClient, IEventLogger eventLogger)
        {
            _httpClient = httpClient;
            _eventLogger = eventLogger;
        }

        public async Task<Group> GetGroup(string tenantCode, System.Guid groupID)
            => JsonConvert.DeserializeObject<Group>(await _httpClient.GetStringAsync(
                $"{tenantCode}/group/{groupID}"));

        public virtual async Task<Group[]> GetGroups(string tenantCode)
            => JsonConvert.DeserializeObject<Group[]>(await _httpClient.GetStringAsync(
                tenantCode + "/group"));


        public async Task<List<Group>> UserGroups(string tenantCode, string userID)
        => await OurGroups(tenantCode, userID, true);


        public async Task<List<Group>> OurGroups(string tenantCode, string userID, bool ofMyChoosing)
        {
            // The bool formats as True or False, giving a query such as ?ofMyChoosing=True. The
            // request sits outside the try, so a transport failure from GetAsync propagates
            // instead of being logged.
            var response = await _httpClient.GetAsync($"{tenantCode}/group/user-groups/{userID}?ofMyChoosing={ofMyChoosing}");

            try
            {
                // A 404 comes back from the helper as null and is passed through as null. Only
                // thrown exceptions are logged with the tenant code and turned into an empty list.
                return await ProcessCollectionResponseOrThrowServiceException<List<Group>>(response);
            }
            catch (Exception e)
            {
                _eventLogger.AddToErrorLog(e, LogMetaData.Create(tenantCode));
                return new List<Group>();
            }
        }


        /// <summary>
        /// Process Collection Response or Throw Service Exception.
        /// </summary>
        /// <typeparam name="V"></typeparam>
        /// <param name="response"></param>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        protected async Task<V?> ProcessCollectionResponseOrThrowServiceException<V>(HttpResponseMessage response)
        {
            // Only 200, 404 and 400 have their own branches. Every other status falls to default
            // and ends in an exception, including success codes such as 204.
            switch (response.StatusCode)
            {
                case HttpStatusCode.OK:
                    // For a 200 this call does not throw.
                    response.EnsureSuccessStatusCode();
                    var data = await response.Content.ReadFromJsonAsync<V>();
                    return data;
                case HttpStatusCode.NotFound:
                    // This is ok we return null.
                    return default;
                case HttpStatusCode.BadRequest:
                    // Check the message that was responsible for the error. 
                    if (response.Content != null)
                    {
                        // Content is an byte array e.g. exported excel file.
                        if (response.Content.Headers.ContentType != null && response.Content.Headers.ContentType.MediaType == "application/json")
                        {
                            // Validation error from service.
                            var serviceResult = await response.Content.ReadFromJsonAsync<ServiceResult>();
                        }
                    }

                    // Returns default only if the status check returns without throwing.
                    await response.EnsureSuccessStatusCodeOrThrowServiceException();
                    return default;
                default:
                    await response.EnsureSuccessStatusCodeOrThrowServiceException();
                    // Should not get here, but if we do, we need to know.
                    throw new NotImplementedException();
            }
        } // ProcessCollectionResponseOrThrowServiceException
    }
}
