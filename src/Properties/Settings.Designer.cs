namespace Jalvivex.AgeInstaller.Properties {

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.3.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("C:\\Program Files (x86)\\Gravity\\RagnarokOnline")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public string InstallFolderPath {
            get {
                return ((string)(this["InstallFolderPath"]));
            }
            set {
                this["InstallFolderPath"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsAutoUpdateCheckingEnabled {
            get {
                return ((bool)(this["IsAutoUpdateCheckingEnabled"]));
            }
            set {
                this["IsAutoUpdateCheckingEnabled"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool IsPrereleaseIncluded {
            get {
                return ((bool)(this["IsPrereleaseIncluded"]));
            }
            set {
                this["IsPrereleaseIncluded"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        public bool ShowPrereleaseInEntitySelection {
            get {
                return ((bool)(this["ShowPrereleaseInEntitySelection"]));
            }
            set {
                this["ShowPrereleaseInEntitySelection"] = value;
            }
        }
    }
}
