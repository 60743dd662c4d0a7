namespace NetworkDetectiveInspector.ReporterTransferService {
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ReporterTransferService.IReporterTransfer")]
    public interface IReporterTransfer {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IReporterTransfer/GetFile", ReplyAction="http://tempuri.org/IReporterTransfer/GetFileResponse")]
        NetworkDetectiveInspector.ReporterTransferService.ReporterFileResponse GetFile(NetworkDetectiveInspector.ReporterTransferService.ReporterFileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IReporterTransfer/GetFile", ReplyAction="http://tempuri.org/IReporterTransfer/GetFileResponse")]
        System.Threading.Tasks.Task<NetworkDetectiveInspector.ReporterTransferService.ReporterFileResponse> GetFileAsync(NetworkDetectiveInspector.ReporterTransferService.ReporterFileRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IReporterTransfer/PutGeneratedReports", ReplyAction="http://tempuri.org/IReporterTransfer/PutGeneratedReportsResponse")]
        NetworkDetectiveInspector.ReporterTransferService.ReporterPutReportResponse PutGeneratedReports(NetworkDetectiveInspector.ReporterTransferService.ReporterPutReportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IReporterTransfer/PutGeneratedReports", ReplyAction="http://tempuri.org/IReporterTransfer/PutGeneratedReportsResponse")]
        System.Threading.Tasks.Task<NetworkDetectiveInspector.ReporterTransferService.ReporterPutReportResponse> PutGeneratedReportsAsync(NetworkDetectiveInspector.ReporterTransferService.ReporterPutReportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IReporterTransfer/PutGeneratedReportsWithLocale", ReplyAction="http://tempuri.org/IReporterTransfer/PutGeneratedReportsWithLocaleResponse")]
        NetworkDetectiveInspector.ReporterTransferService.ReporterPutReportResponse PutGeneratedReportsWithLocale(NetworkDetectiveInspector.ReporterTransferService.ReporterPutReportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IReporterTransfer/PutGeneratedReportsWithLocale", ReplyAction="http://tempuri.org/IReporterTransfer/PutGeneratedReportsWithLocaleResponse")]
        System.Threading.Tasks.Task<NetworkDetectiveInspector.ReporterTransferService.ReporterPutReportResponse> PutGeneratedReportsWithLocaleAsync(NetworkDetectiveInspector.ReporterTransferService.ReporterPutReportRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IReporterTransfer/PutIndocFiles", ReplyAction="http://tempuri.org/IReporterTransfer/PutIndocFilesResponse")]
        NetworkDetectiveInspector.ReporterTransferService.ReporterPutIndocResponse PutIndocFiles(NetworkDetectiveInspector.ReporterTransferService.ReporterPutIndocRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IReporterTransfer/PutIndocFiles", ReplyAction="http://tempuri.org/IReporterTransfer/PutIndocFilesResponse")]
        System.Threading.Tasks.Task<NetworkDetectiveInspector.ReporterTransferService.ReporterPutIndocResponse> PutIndocFilesAsync(NetworkDetectiveInspector.ReporterTransferService.ReporterPutIndocRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IReporterTransfer/PutClientViewReportSet", ReplyAction="http://tempuri.org/IReporterTransfer/PutClientViewReportSetResponse")]
        NetworkDetectiveInspector.ReporterTransferService.ReporterPutIndocResponse PutClientViewReportSet(NetworkDetectiveInspector.ReporterTransferService.ReporterPutIndocRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IReporterTransfer/PutClientViewReportSet", ReplyAction="http://tempuri.org/IReporterTransfer/PutClientViewReportSetResponse")]
        System.Threading.Tasks.Task<NetworkDetectiveInspector.ReporterTransferService.ReporterPutIndocResponse> PutClientViewReportSetAsync(NetworkDetectiveInspector.ReporterTransferService.ReporterPutIndocRequest request);
    }
}
