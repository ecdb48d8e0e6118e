namespace ZalviRo.Secure.ProdData._Properties
{


    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Editors.SettingsDesigner.SettingsSingleFileGenerator", "17.13.0.0")]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase
    {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default
        {
            get
            {
                return defaultInstance;
            }
        }

        [global::System.Configuration.ApplicationScopedSettingAttribute()]
        [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
        [global::System.Configuration.SpecialSettingAttribute(global::System.Configuration.SpecialSetting.WebServiceUrl)]
        [global::System.Configuration.DefaultSettingValueAttribute("http://localhost/dvweb/oauth2/webservices/SechlpSXZalviRoUserPasswordCallbackWS.asmx")]
        public string ZalviRo_Secure_ProdData_ZalviRoUserPasswordCallbackWS_SechlpSXZalviRoUserPasswordCallbackWS
        {
            get
            {
                return ((string)(this["ZalviRo_Secure_ProdData_ZalviRoUserPasswordCallbackWS_SechlpSXZalviRoUserPasswordCallbackWS"]));
            }
        }
    }
}
