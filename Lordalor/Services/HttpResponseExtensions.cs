using System;
using System.Net.Http;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Lordalor.Services
{
    public static class HttpResponseExtensions
    {
        /// <summary>
        /// Reads a successful reply as JSON; any other reply becomes an exception carrying the
        /// server's message.
        /// </summary>
        public static async Task<T> ReadJson<T>(this Task<HttpResponseMessage> request)
        {
            var response = await request;
            var body = await response.Content.ReadAsStringAsync();
            if (!response.IsSuccessStatusCode)
            {
                throw new Exception(string.IsNullOrWhiteSpace(body) ? response.ReasonPhrase : body);
            }
            return JsonConvert.DeserializeObject<T>(body);
        }
    }
}
