using System.Net.Http;
using Newtonsoft.Json;
using NS.Core.Model;
using System.Threading.Tasks;

namespace NS.UI.DataAccess.Queries
{
    public class GroupQueries: IGroupQueries
    {
        private readonly HttpClient _httpClient;

        
        public GroupQueries(HttpClient httpClient)
        {
            _httpClient = httpClient;
        }

        /// <summary>
        /// Unlike the checklist routes, group routes put the tenant code first.
        /// </summary>
        public async Task<Group> GetGroup(string tenantCode, System.Guid groupID)
            => JsonConvert.DeserializeObject<Group>(await _httpClient.GetStringAsync(
                $"{tenantCode}/group/{groupID}"));

        /// <summary>
        /// Virtual so the offline subclass can wrap this call in the cache.
        /// </summary>
        public virtual async Task<Group[]> GetGroups(string tenantCode)
            => JsonConvert.DeserializeObject<Group[]>(await _httpClient.GetStringAsync(
                tenantCode + "/group"));
    }
}
