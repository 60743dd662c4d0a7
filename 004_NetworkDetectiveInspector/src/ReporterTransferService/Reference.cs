namespace NetworkDetectiveInspector.ReporterTransferService {

    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReporterPutIndocResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public class ReporterPutIndocResponse {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Cipher;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Domain;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public IndocFile[] IndocFiles;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Key;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Pwd;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string ReportSetName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string SiteName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string User;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public byte[] Contents;
        
        public ReporterPutIndocResponse() {
        }
        
        public ReporterPutIndocResponse(string Cipher, string Domain, IndocFile[] IndocFiles, string Key, string Pwd, string ReportSetName, string SiteName, string User, byte[] Contents) {
            this.Cipher = Cipher;
            this.Domain = Domain;
            this.IndocFiles = IndocFiles;
            this.Key = Key;
            this.Pwd = Pwd;
            this.ReportSetName = ReportSetName;
            this.SiteName = SiteName;
            this.User = User;
            this.Contents = Contents;
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class ReporterTransferClient : System.ServiceModel.ClientBase<IReporterTransfer>, IReporterTransfer {
        
        public ReporterTransferClient() {
        }
        
        public ReporterTransferClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public ReporterTransferClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ReporterTransferClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public ReporterTransferClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ReporterFileResponse IReporterTransfer.GetFile(ReporterFileRequest request) {
            return base.Channel.GetFile(request);
        }
        
        public void GetFile(ref string Cipher, ref string Domain, ref string Key, ref string Pwd, ref string User, ref byte[] Contents) {
            NetworkDetectiveInspector.ReporterTransferService.ReporterFileRequest inValue = new NetworkDetectiveInspector.ReporterTransferService.ReporterFileRequest();
            inValue.Cipher = Cipher;
            inValue.Domain = Domain;
            inValue.Key = Key;
            inValue.Pwd = Pwd;
            inValue.User = User;
            inValue.Contents = Contents;
            NetworkDetectiveInspector.ReporterTransferService.ReporterFileResponse retVal = ((NetworkDetectiveInspector.ReporterTransferService.IReporterTransfer)(this)).GetFile(inValue);
            Cipher = retVal.Cipher;
            Domain = retVal.Domain;
            Key = retVal.Key;
            Pwd = retVal.Pwd;
            User = retVal.User;
            Contents = retVal.Contents;
        }
        
        public System.Threading.Tasks.Task<ReporterFileResponse> GetFileAsync(ReporterFileRequest request) {
            return base.Channel.GetFileAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ReporterPutReportResponse IReporterTransfer.PutGeneratedReports(ReporterPutReportRequest request) {
            return base.Channel.PutGeneratedReports(request);
        }
        
        public void PutGeneratedReports(ref string Cipher, ref string Domain, ref GeneratedReport[] GeneratedReports, ref string Key, ref string Pwd, ref string SiteName, ref string User, ref byte[] Contents) {
            NetworkDetectiveInspector.ReporterTransferService.ReporterPutReportRequest inValue = new NetworkDetectiveInspector.ReporterTransferService.ReporterPutReportRequest();
            inValue.Cipher = Cipher;
            inValue.Domain = Domain;
            inValue.GeneratedReports = GeneratedReports;
            inValue.Key = Key;
            inValue.Pwd = Pwd;
            inValue.SiteName = SiteName;
            inValue.User = User;
            inValue.Contents = Contents;
            NetworkDetectiveInspector.ReporterTransferService.ReporterPutReportResponse retVal = ((NetworkDetectiveInspector.ReporterTransferService.IReporterTransfer)(this)).PutGeneratedReports(inValue);
            Cipher = retVal.Cipher;
            Domain = retVal.Domain;
            GeneratedReports = retVal.GeneratedReports;
            Key = retVal.Key;
            Pwd = retVal.Pwd;
            SiteName = retVal.SiteName;
            User = retVal.User;
            Contents = retVal.Contents;
        }
        
        public System.Threading.Tasks.Task<ReporterPutReportResponse> PutGeneratedReportsAsync(ReporterPutReportRequest request) {
            return base.Channel.PutGeneratedReportsAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ReporterPutReportResponse IReporterTransfer.PutGeneratedReportsWithLocale(ReporterPutReportRequest request) {
            return base.Channel.PutGeneratedReportsWithLocale(request);
        }
        
        public void PutGeneratedReportsWithLocale(ref string Cipher, ref string Domain, ref GeneratedReport[] GeneratedReports, ref string Key, ref string Pwd, ref string SiteName, ref string User, ref byte[] Contents) {
            NetworkDetectiveInspector.ReporterTransferService.ReporterPutReportRequest inValue = new NetworkDetectiveInspector.ReporterTransferService.ReporterPutReportRequest();
            inValue.Cipher = Cipher;
            inValue.Domain = Domain;
            inValue.GeneratedReports = GeneratedReports;
            inValue.Key = Key;
            inValue.Pwd = Pwd;
            inValue.SiteName = SiteName;
            inValue.User = User;
            inValue.Contents = Contents;
            NetworkDetectiveInspector.ReporterTransferService.ReporterPutReportResponse retVal = ((NetworkDetectiveInspector.ReporterTransferService.IReporterTransfer)(this)).PutGeneratedReportsWithLocale(inValue);
            Cipher = retVal.Cipher;
            Domain = retVal.Domain;
            GeneratedReports = retVal.GeneratedReports;
            Key = retVal.Key;
            Pwd = retVal.Pwd;
            SiteName = retVal.SiteName;
            User = retVal.User;
            Contents = retVal.Contents;
        }
        
        public System.Threading.Tasks.Task<ReporterPutReportResponse> PutGeneratedReportsWithLocaleAsync(ReporterPutReportRequest request) {
            return base.Channel.PutGeneratedReportsWithLocaleAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ReporterPutIndocResponse IReporterTransfer.PutIndocFiles(ReporterPutIndocRequest request) {
            return base.Channel.PutIndocFiles(request);
        }
        
        public void PutIndocFiles(ref string Cipher, ref string Domain, ref IndocFile[] IndocFiles, ref string Key, ref string Pwd, ref string ReportSetName, ref string SiteName, ref string User, ref byte[] Contents) {
            NetworkDetectiveInspector.ReporterTransferService.ReporterPutIndocRequest inValue = new NetworkDetectiveInspector.ReporterTransferService.ReporterPutIndocRequest();
            inValue.Cipher = Cipher;
            inValue.Domain = Domain;
            inValue.IndocFiles = IndocFiles;
            inValue.Key = Key;
            inValue.Pwd = Pwd;
            inValue.ReportSetName = ReportSetName;
            inValue.SiteName = SiteName;
            inValue.User = User;
            inValue.Contents = Contents;
            NetworkDetectiveInspector.ReporterTransferService.ReporterPutIndocResponse retVal = ((NetworkDetectiveInspector.ReporterTransferService.IReporterTransfer)(this)).PutIndocFiles(inValue);
            Cipher = retVal.Cipher;
            Domain = retVal.Domain;
            IndocFiles = retVal.IndocFiles;
            Key = retVal.Key;
            Pwd = retVal.Pwd;
            ReportSetName = retVal.ReportSetName;
            SiteName = retVal.SiteName;
            User = retVal.User;
            Contents = retVal.Contents;
        }
        
        public System.Threading.Tasks.Task<ReporterPutIndocResponse> PutIndocFilesAsync(ReporterPutIndocRequest request) {
            return base.Channel.PutIndocFilesAsync(request);
        }
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        ReporterPutIndocResponse IReporterTransfer.PutClientViewReportSet(ReporterPutIndocRequest request) {
            return base.Channel.PutClientViewReportSet(request);
        }
        
        public void PutClientViewReportSet(ref string Cipher, ref string Domain, ref IndocFile[] IndocFiles, ref string Key, ref string Pwd, ref string ReportSetName, ref string SiteName, ref string User, ref byte[] Contents) {
            NetworkDetectiveInspector.ReporterTransferService.ReporterPutIndocRequest inValue = new NetworkDetectiveInspector.ReporterTransferService.ReporterPutIndocRequest();
            inValue.Cipher = Cipher;
            inValue.Domain = Domain;
            inValue.IndocFiles = IndocFiles;
            inValue.Key = Key;
            inValue.Pwd = Pwd;
            inValue.ReportSetName = ReportSetName;
            inValue.SiteName = SiteName;
            inValue.User = User;
            inValue.Contents = Contents;
            NetworkDetectiveInspector.ReporterTransferService.ReporterPutIndocResponse retVal = ((NetworkDetectiveInspector.ReporterTransferService.IReporterTransfer)(this)).PutClientViewReportSet(inValue);
            Cipher = retVal.Cipher;
            Domain = retVal.Domain;
            IndocFiles = retVal.IndocFiles;
            Key = retVal.Key;
            Pwd = retVal.Pwd;
            ReportSetName = retVal.ReportSetName;
            SiteName = retVal.SiteName;
            User = retVal.User;
            Contents = retVal.Contents;
        }
        
        public System.Threading.Tasks.Task<ReporterPutIndocResponse> PutClientViewReportSetAsync(ReporterPutIndocRequest request) {
            return base.Channel.PutClientViewReportSetAsync(request);
        }
    }
}
