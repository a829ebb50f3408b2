// The generated application settings of the collaboration proxy: the service's address, which a
// program's configuration (or Settings.Default[...]) points at its server.
namespace Login.Properties {
    
    
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "8.0.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        
        /// <summary>
        /// Synchronized wraps the one instance so that access to its settings from several threads
        /// is serialized, and Default always hands out that same instance.
        /// </summary>
        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
        
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }
        
        /// <summary>
        /// Application-scoped, so the property has only a getter and takes its value from the
        /// application's configuration file. The WebServiceUrl special setting marks it as a
        /// service address, and the DefaultSettingValue address applies when the configuration
        /// gives none.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://203.0.113.10:8080/axis/services/collaborationService")]
        public string Login_CollaborationService_CollaborationImplService {
            get {
                // The indexer looks the value up by this exact name, so the key must match the
                // property's name for a configured address to be found.
                return ((string)(this["Login_CollaborationService_CollaborationImplService"]));
            }
        }
    }
}
