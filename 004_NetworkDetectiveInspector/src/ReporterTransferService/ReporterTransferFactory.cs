using NetworkDetectiveInspector.ReporterTransferService;
using System.ServiceModel;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace NetworkDetectiveInspector.ReporterTransferService
{
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="GeneratedReport", Namespace="http://schemas.datacontract.org/2004/07/SdsCommon.Reporter")]
    [System.SerializableAttribute()]
    public partial class GeneratedReport : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string LocaleField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte[] ReportBytesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string ReportFileNameField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string Locale {
            get {
                return this.LocaleField;
            }
            set {
                if ((object.ReferenceEquals(this.LocaleField, value) != true)) {
                    this.LocaleField = value;
                    this.RaisePropertyChanged("Locale");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] ReportBytes {
            get {
                return this.ReportBytesField;
            }
            set {
                if ((object.ReferenceEquals(this.ReportBytesField, value) != true)) {
                    this.ReportBytesField = value;
                    this.RaisePropertyChanged("ReportBytes");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string ReportFileName {
            get {
                return this.ReportFileNameField;
            }
            set {
                if ((object.ReferenceEquals(this.ReportFileNameField, value) != true)) {
                    this.ReportFileNameField = value;
                    this.RaisePropertyChanged("ReportFileName");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="IndocFile", Namespace="http://schemas.datacontract.org/2004/07/SdsCommon.Reporter")]
    [System.SerializableAttribute()]
    public partial class IndocFile : object, System.Runtime.Serialization.IExtensibleDataObject, System.ComponentModel.INotifyPropertyChanged {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private byte[] FileBytesField;
        
        [System.Runtime.Serialization.OptionalFieldAttribute()]
        private string FileNameField;
        
        [global::System.ComponentModel.BrowsableAttribute(false)]
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public byte[] FileBytes {
            get {
                return this.FileBytesField;
            }
            set {
                if ((object.ReferenceEquals(this.FileBytesField, value) != true)) {
                    this.FileBytesField = value;
                    this.RaisePropertyChanged("FileBytes");
                }
            }
        }
        
        [System.Runtime.Serialization.DataMemberAttribute()]
        public string FileName {
            get {
                return this.FileNameField;
            }
            set {
                if ((object.ReferenceEquals(this.FileNameField, value) != true)) {
                    this.FileNameField = value;
                    this.RaisePropertyChanged("FileName");
                }
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReporterFileRequest", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ReporterFileRequest
    {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Cipher;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Domain;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Key;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Pwd;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string User;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public byte[] Contents;
        
        public ReporterFileRequest()
        {
        }
        
        public ReporterFileRequest(string Cipher, string Domain, string Key, string Pwd, string User, byte[] Contents)
        {
            this.Cipher = Cipher;
            this.Domain = Domain;
            this.Key = Key;
            this.Pwd = Pwd;
            this.User = User;
            this.Contents = Contents;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReporterFileResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ReporterFileResponse
    {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Cipher;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Domain;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Key;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Pwd;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string User;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public byte[] Contents;
        
        public ReporterFileResponse()
        {
        }
        
        public ReporterFileResponse(string Cipher, string Domain, string Key, string Pwd, string User, byte[] Contents)
        {
            this.Cipher = Cipher;
            this.Domain = Domain;
            this.Key = Key;
            this.Pwd = Pwd;
            this.User = User;
            this.Contents = Contents;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReporterPutReportRequest", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ReporterPutReportRequest
    {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Cipher;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Domain;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public GeneratedReport[] GeneratedReports;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Key;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Pwd;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string SiteName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string User;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public byte[] Contents;
        
        public ReporterPutReportRequest()
        {
        }
        
        public ReporterPutReportRequest(string Cipher, string Domain, GeneratedReport[] GeneratedReports, string Key, string Pwd, string SiteName, string User, byte[] Contents)
        {
            this.Cipher = Cipher;
            this.Domain = Domain;
            this.GeneratedReports = GeneratedReports;
            this.Key = Key;
            this.Pwd = Pwd;
            this.SiteName = SiteName;
            this.User = User;
            this.Contents = Contents;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReporterPutReportResponse", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ReporterPutReportResponse
    {
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Cipher;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Domain;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public GeneratedReport[] GeneratedReports;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Key;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string Pwd;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string SiteName;
        
        [System.ServiceModel.MessageHeaderAttribute(Namespace="http://tempuri.org/")]
        public string User;
        
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://tempuri.org/", Order=0)]
        public byte[] Contents;
        
        public ReporterPutReportResponse()
        {
        }
        
        public ReporterPutReportResponse(string Cipher, string Domain, GeneratedReport[] GeneratedReports, string Key, string Pwd, string SiteName, string User, byte[] Contents)
        {
            this.Cipher = Cipher;
            this.Domain = Domain;
            this.GeneratedReports = GeneratedReports;
            this.Key = Key;
            this.Pwd = Pwd;
            this.SiteName = SiteName;
            this.User = User;
            this.Contents = Contents;
        }
    }
    
    [System.Diagnostics.DebuggerStepThrough()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.MessageContractAttribute(WrapperName="ReporterPutIndocRequest", WrapperNamespace="http://tempuri.org/", IsWrapped=true)]
    public partial class ReporterPutIndocRequest
    {
        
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
        
        public ReporterPutIndocRequest()
        {
        }
        
        public ReporterPutIndocRequest(string Cipher, string Domain, IndocFile[] IndocFiles, string Key, string Pwd, string ReportSetName, string SiteName, string User, byte[] Contents)
        {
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
}
