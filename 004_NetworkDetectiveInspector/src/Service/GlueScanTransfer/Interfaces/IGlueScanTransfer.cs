/*
 * Declares a WCF service contract whose one operation takes a glue scan request and returns a glue
 * scan response.
 */
using System.ServiceModel;

namespace NetworkDetectiveInspector.Service.GlueScanTransfer.Interfaces
{
    [ServiceContract]
    public interface IGlueScanTransfer
    {
        [OperationContract(Action = "http://tempuri.org/IGlueScanTransfer/PutGlueScan", ReplyAction = "http://tempuri.org/IGlueScanTransfer/PutGlueScanResponse")]
        GlueScanResponse PutGlueScan(GlueScanRequest request);
    }
}
