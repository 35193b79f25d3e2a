/*
 * Contract for producing a configured HttpClient on each call.
 */
using System.Net.Http;

namespace Lordalor.Infrastructure.Http
{
    public interface IHttpClientFactory
    {
        HttpClient Create();
    }
}
