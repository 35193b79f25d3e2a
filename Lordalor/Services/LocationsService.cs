/*
 * Fetches all locations with a GET to Constants.API_Locations on the injected client; through
 * ReadJson, a failed status becomes an exception carrying the server's text.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;
using Lordalor.Domain.Locations;
using Lordalor.Json;

namespace Lordalor.Services
{
    public class LocationsService : ILocationsService
    {
        private readonly HttpClient _client;

        public LocationsService(HttpClient client)
        {
            _client = client;
        }

        public Task<List<Location>> GetAll()
        {
            return _client.GetAsync(Constants.API_Locations).ReadJson<List<Location>>();
        }
    }
}
