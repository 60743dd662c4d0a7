/*
 * Declares a WCF service contract with one operation that takes a connector request and returns a
 * connector response.
 */
using System.ServiceModel;

namespace NetworkDetectiveInspector.Service.ConnectorTransfer.Interfaces
{
    [ServiceContract]
    public interface IConnectorTransfer
    {
        [OperationContract(Action = "http://tempuri.org/IConnectorTransfer/PutConnector", ReplyAction = "http://tempuri.org/IConnectorTransfer/PutConnectorResponse")]
        ConnectorResponse PutConnector(ConnectorRequest request);
    }
}
