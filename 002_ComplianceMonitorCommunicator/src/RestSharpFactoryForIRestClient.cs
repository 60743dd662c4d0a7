/*
 * Default factory: builds a real RestSharp RestClient from the given options on each call.
 */
using RestSharp;

namespace ComplianceMonitorCommunicator
{
    public class RestSharpFactoryForIRestClient : IFactroryForIRestClient
    {
        public IRestClient GetRestClient(RestClientOptions options)
        {
            return new RestClient(options);
        }
    }
}
