/*
 * Generated application settings whose Default instance is a synchronized singleton. SharedKey is
 * a user-scoped string read from the settings store, and Program passes it to
 * SQLiteLocalStorage.InitDatabase to derive the database key.
 */
namespace ComplianceMonitor.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.9.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// The default value applies when the user settings hold no SharedKey. A different value
        /// derives a different database key, which makes InitDatabase fail its connection test and
        /// replace the existing database file with the template.
        /// </summary>
        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("SHARED_KEY_PLACEHOLDER")]
        public string SharedKey {
            get {
                return ((string)(this["SharedKey"]));
            }
            set {
                this["SharedKey"] = value;
            }
        }
    }
}
