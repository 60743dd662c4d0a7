namespace NetworkDetectiveInspector.com.evlatro.go {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.8.9037.0")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name="fmit_na_wsSoap", Namespace="http://tempuri.org/")]
    public partial class fmit_na_ws : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <remarks/>
        public fmit_na_ws() {
            this.Url = global::NetworkDetectiveInspector.Properties.Settings.Default.NetworkDetectiveInspector_com_evlatro_go_fmit_na_ws;
        }
        
        /// <remarks/>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://tempuri.org/SaveOrangeParameters", RequestNamespace="http://tempuri.org/", ResponseNamespace="http://tempuri.org/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void SaveOrangeParameters(string deviceId, CommandParameter[] parameters) {
            this.Invoke("SaveOrangeParameters", new object[] {
                        deviceId,
                        parameters});
        }
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9037.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://tempuri.org/")]
    public partial class CommandParameter {
    }
}
