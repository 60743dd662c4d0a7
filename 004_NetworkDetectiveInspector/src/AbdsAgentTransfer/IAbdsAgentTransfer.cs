namespace NetworkDetectiveInspector.AbdsAgentTransfer {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="AbdsAgentTransfer.IAbdsAgentTransfer")]
    public interface IAbdsAgentTransfer {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAbdsAgentTransfer/GetAbdsAgent", ReplyAction="http://tempuri.org/IAbdsAgentTransfer/GetAbdsAgentResponse")]
        NetworkDetectiveInspector.AbdsAgentTransfer.AbdsAgentResponse GetAbdsAgent(NetworkDetectiveInspector.AbdsAgentTransfer.AbdsAgentRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IAbdsAgentTransfer/GetAbdsAgent", ReplyAction="http://tempuri.org/IAbdsAgentTransfer/GetAbdsAgentResponse")]
        System.Threading.Tasks.Task<NetworkDetectiveInspector.AbdsAgentTransfer.AbdsAgentResponse> GetAbdsAgentAsync(NetworkDetectiveInspector.AbdsAgentTransfer.AbdsAgentRequest request);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="AbdsAgentRequest", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class AbdsAgentRequest {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string ApplianceId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string FileName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Platform;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public byte[] FileBytes;
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="AbdsAgentResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class AbdsAgentResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string ApplianceId;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string FileName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Platform;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public byte[] FileBytes;
    }
}
