/*
 * Default returns one shared instance, created when the type is initialized and wrapped by
 * ApplicationSettingsBase.Synchronized so its settings can be read and written from several
 * threads.
 */
namespace Telveren.Cot.Qbo.Plugin.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerato" +
        "r", "15.9.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {
        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        public Settings() { }

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));
    }
}
