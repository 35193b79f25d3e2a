/*
 * Builds a fresh HttpClient on each call, whose relative request paths resolve against
 * Constants.Api_Host.
 */
using System;
using System.Net.Http;
using Lordalor.Json;

namespace Lordalor.Infrastructure.Http
{
    public class HttpClientFactory : IHttpClientFactory
    {
        public HttpClient Create()
        {
            return new HttpClient { BaseAddress = new Uri(Constants.Api_Host) };
        }
    }
}
