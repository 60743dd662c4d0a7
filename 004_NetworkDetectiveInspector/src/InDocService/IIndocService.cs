namespace NetworkDetectiveInspector.InDocService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="InDocService.IIndocService")]
    public interface IIndocService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IIndocService/PutIndocData", ReplyAction="http://tempuri.org/IIndocService/PutIndocDataResponse")]
        NetworkDetectiveInspector.InDocService.IndocResponse PutIndocData(NetworkDetectiveInspector.InDocService.IndocRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IIndocService/PutIndocData", ReplyAction="http://tempuri.org/IIndocService/PutIndocDataResponse")]
        System.Threading.Tasks.Task<NetworkDetectiveInspector.InDocService.IndocResponse> PutIndocDataAsync(NetworkDetectiveInspector.InDocService.IndocRequest request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IndocRequest", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class IndocRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string AccountId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string FileName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string SiteName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public byte[] Contents;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="IndocResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class IndocResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string AccountId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string FileName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string SiteName;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public byte[] Contents;
    }
}
