namespace NetworkDetectiveInspector.AbdsAgentTransfer {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class AbdsAgentTransferClient : System.ServiceModel.ClientBase<IAbdsAgentTransfer>, IAbdsAgentTransfer {
        
        public AbdsAgentTransferClient() {
        }
        
        public AbdsAgentTransferClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public AbdsAgentTransferClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AbdsAgentTransferClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public AbdsAgentTransferClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        AbdsAgentResponse IAbdsAgentTransfer.GetAbdsAgent(AbdsAgentRequest request) {
            return base.Channel.GetAbdsAgent(request);
        }
        
        public void GetAbdsAgent(ref string ApplianceId, ref string FileName, ref string Platform, ref byte[] FileBytes) {
            NetworkDetectiveInspector.AbdsAgentTransfer.AbdsAgentRequest inValue = new NetworkDetectiveInspector.AbdsAgentTransfer.AbdsAgentRequest();
            inValue.ApplianceId = ApplianceId;
            inValue.FileName = FileName;
            inValue.Platform = Platform;
            inValue.FileBytes = FileBytes;
            NetworkDetectiveInspector.AbdsAgentTransfer.AbdsAgentResponse retVal = ((NetworkDetectiveInspector.AbdsAgentTransfer.IAbdsAgentTransfer)(this)).GetAbdsAgent(inValue);
            ApplianceId = retVal.ApplianceId;
            FileName = retVal.FileName;
            Platform = retVal.Platform;
            FileBytes = retVal.FileBytes;
        }
        
        public System.Threading.Tasks.Task<AbdsAgentResponse> GetAbdsAgentAsync(AbdsAgentRequest request) {
            return base.Channel.GetAbdsAgentAsync(request);
        }
    }
}
