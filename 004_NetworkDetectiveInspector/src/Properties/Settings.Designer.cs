namespace NetworkDetectiveInspector.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.13.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://go.service.example/remotews3/fmit_na_ws.asmx")]
        public string NetworkDetectiveInspector_com_evlatro_go_fmit_na_ws {
            get {
                return ((string)(this["NetworkDetectiveInspector_com_evlatro_go_fmit_na_ws"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://go.service.example/remotews3/fmit_admin_ws.asmx")]
        public string NetworkDetectiveInspector_com_evlatro_go2_fmit_admin_ws {
            get {
                return ((string)(this["NetworkDetectiveInspector_com_evlatro_go2_fmit_admin_ws"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://go.service.example/remotews3/ndportal_ws.asmx")]
        public string NetworkDetectiveInspector_ndportal_ndportal_ws {
            get {
                return ((string)(this["NetworkDetectiveInspector_ndportal_ndportal_ws"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://compliancemonitorapi.service.example")]
        public string NetworkDetectiveInspectorComplianceMonitorUrl {
            get {
                return ((string)(this["NetworkDetectiveInspectorComplianceMonitorUrl"]));
            }
        }
        
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("https://compliancemonitorapi-alpha.service.example")]
        public string NetworkDetectiveInspectorComplianceMonitorUrlAlpha {
            get {
                return ((string)(this["NetworkDetectiveInspectorComplianceMonitorUrlAlpha"]));
            }
        }
    }
}
