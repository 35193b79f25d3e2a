/*
 * Fetches all resources with a GET to Constants.API_Resources on the injected client; through
 * ReadJson, a failed status becomes an exception carrying the server's text.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Lordalor.Domain.Resources;
using Lordalor.Json;

namespace Lordalor.Services
{
    public class ResourcesService : IResourcesService
    {
        private readonly HttpClient _client;

        public ResourcesService(HttpClient client)
        {
            _client = client;
        }

        public Task<List<Resource>> GetAll()
        {
            return _client.GetAsync(Constants.API_Resources).ReadJson<List<Resource>>();
        }
    }
}
