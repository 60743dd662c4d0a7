/*
 * Creates REST clients from options, so callers can supply another implementation.
 */
using RestSharp;

namespace ComplianceMonitorCommunicator
{
    public interface IFactroryForIRestClient
    {
        IRestClient GetRestClient(RestClientOptions options);
    }
}
