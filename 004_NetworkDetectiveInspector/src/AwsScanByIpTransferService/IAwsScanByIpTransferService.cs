namespace NetworkDetectiveInspector.AwsScanByIpTransferService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="AwsScanByIpTransferService.IAwsScanByIpTransferService")]
    public interface IAwsScanByIpTransferService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAwsScanByIpTransferService/GetAwsScan", ReplyAction="http://tempuri.org/IAwsScanByIpTransferService/GetAwsScanResponse")]
        NetworkDetectiveInspector.AwsScanByIpTransferService.AwsScanByIpResponse GetAwsScan(NetworkDetectiveInspector.AwsScanByIpTransferService.AwsScanByIpRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAwsScanByIpTransferService/PutAwsScan", ReplyAction="http://tempuri.org/IAwsScanByIpTransferService/PutAwsScanResponse")]
        NetworkDetectiveInspector.AwsScanByIpTransferService.AwsScanByIpResponse PutAwsScan(NetworkDetectiveInspector.AwsScanByIpTransferService.AwsScanByIpRequest request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="AwsScanByIpRequest", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class AwsScanByIpRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Guid;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string IpAddress;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public byte[][] Contents;
    }
}
