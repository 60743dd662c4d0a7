namespace NetworkDetectiveInspector.InDocService {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class IndocServiceClient : System.ServiceModel.ClientBase<IIndocService>, IIndocService {
        
        public IndocServiceClient() {
        }
        
        public IndocServiceClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public IndocServiceClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public IndocServiceClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public IndocServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        IndocResponse IIndocService.PutIndocData(IndocRequest request) {
            return base.Channel.PutIndocData(request);
        }
        
        public void PutIndocData(ref string AccountId, ref string FileName, ref string SiteName, ref byte[] Contents) {
            NetworkDetectiveInspector.InDocService.IndocRequest inValue = new NetworkDetectiveInspector.InDocService.IndocRequest();
            inValue.AccountId = AccountId;
            inValue.FileName = FileName;
            inValue.SiteName = SiteName;
            inValue.Contents = Contents;
            NetworkDetectiveInspector.InDocService.IndocResponse retVal = ((NetworkDetectiveInspector.InDocService.IIndocService)(this)).PutIndocData(inValue);
            AccountId = retVal.AccountId;
            FileName = retVal.FileName;
            SiteName = retVal.SiteName;
            Contents = retVal.Contents;
        }
        
        public System.Threading.Tasks.Task<IndocResponse> PutIndocDataAsync(IndocRequest request) {
            return base.Channel.PutIndocDataAsync(request);
        }
    }
}
