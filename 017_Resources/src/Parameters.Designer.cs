namespace Resources
{
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes de caractères localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Parameters {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Parameters() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.Parameters", typeof(Parameters).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Remplace la propriété CurrentUICulture du thread actuel pour toutes
        ///   les recherches de ressources à l'aide de cette classe de ressource fortement typée.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string ADMIN_LicenseInfoHeader {
            get {
                return ResourceManager.GetString("ADMIN_LicenseInfoHeader", resourceCulture);
            }
        }
        
        public static string Apply {
            get {
                return ResourceManager.GetString("Apply", resourceCulture);
            }
        }
        
        public static string ConfirmDisconnectUser {
            get {
                return ResourceManager.GetString("ConfirmDisconnectUser", resourceCulture);
            }
        }
        
        public static string ConfirmUnactiveIP {
            get {
                return ResourceManager.GetString("ConfirmUnactiveIP", resourceCulture);
            }
        }
        
        public static string FAVORITES_Add {
            get {
                return ResourceManager.GetString("FAVORITES_Add", resourceCulture);
            }
        }
        
        public static string FAVORITES_AddOK {
            get {
                return ResourceManager.GetString("FAVORITES_AddOK", resourceCulture);
            }
        }
        
        public static string FAVORITES_ConfirmDeleteText {
            get {
                return ResourceManager.GetString("FAVORITES_ConfirmDeleteText", resourceCulture);
            }
        }
        
        public static string FAVORITES_Delete {
            get {
                return ResourceManager.GetString("FAVORITES_Delete", resourceCulture);
            }
        }
        
        public static string FAVORITES_DisplayTooltip {
            get {
                return ResourceManager.GetString("FAVORITES_DisplayTooltip", resourceCulture);
            }
        }
        
        public static string FAVORITES_Edit {
            get {
                return ResourceManager.GetString("FAVORITES_Edit", resourceCulture);
            }
        }
        
        public static string FAVORITES_ErrorDuplicate {
            get {
                return ResourceManager.GetString("FAVORITES_ErrorDuplicate", resourceCulture);
            }
        }
        
        public static string FAVORITES_ErrorTitleEmpty {
            get {
                return ResourceManager.GetString("FAVORITES_ErrorTitleEmpty", resourceCulture);
            }
        }
        
        public static string FAVORITES_ErrorURLEmpty {
            get {
                return ResourceManager.GetString("FAVORITES_ErrorURLEmpty", resourceCulture);
            }
        }
        
        public static string FAVORITES_ImagePlaceHolder {
            get {
                return ResourceManager.GetString("FAVORITES_ImagePlaceHolder", resourceCulture);
            }
        }
        
        public static string FAVORITES_MarkPage {
            get {
                return ResourceManager.GetString("FAVORITES_MarkPage", resourceCulture);
            }
        }
        
        public static string FAVORITES_OpenCurrentFrame {
            get {
                return ResourceManager.GetString("FAVORITES_OpenCurrentFrame", resourceCulture);
            }
        }
        
        public static string FAVORITES_OpenNewWindow {
            get {
                return ResourceManager.GetString("FAVORITES_OpenNewWindow", resourceCulture);
            }
        }
        
        public static string FAVORITES_OpenTopWindow {
            get {
                return ResourceManager.GetString("FAVORITES_OpenTopWindow", resourceCulture);
            }
        }
        
        public static string FAVORITES_PromptLabel {
            get {
                return ResourceManager.GetString("FAVORITES_PromptLabel", resourceCulture);
            }
        }
        
        public static string FAVORITES_Properties {
            get {
                return ResourceManager.GetString("FAVORITES_Properties", resourceCulture);
            }
        }
        
        public static string ID_Azure_Login_Title {
            get {
                return ResourceManager.GetString("ID_Azure_Login_Title", resourceCulture);
            }
        }
        
        public static string ID_ChangePassword {
            get {
                return ResourceManager.GetString("ID_ChangePassword", resourceCulture);
            }
        }
        
        public static string ID_DVInfo {
            get {
                return ResourceManager.GetString("ID_DVInfo", resourceCulture);
            }
        }
        
        public static string ID_GroupsLabel {
            get {
                return ResourceManager.GetString("ID_GroupsLabel", resourceCulture);
            }
        }
        
        public static string ID_Login_Azure_Code {
            get {
                return ResourceManager.GetString("ID_Login_Azure_Code", resourceCulture);
            }
        }
        
        public static string ID_Login_Azure_Open_URL {
            get {
                return ResourceManager.GetString("ID_Login_Azure_Open_URL", resourceCulture);
            }
        }
        
        public static string ID_ManageDataSourceLogins {
            get {
                return ResourceManager.GetString("ID_ManageDataSourceLogins", resourceCulture);
            }
        }

        public static string ID_PowerBI_Authenticate {
            get {
                return ResourceManager.GetString("ID_PowerBI_Authenticate", resourceCulture);
            }
        }
        
        public static string ID_PowerBI_TokenDefined {
            get {
                return ResourceManager.GetString("ID_PowerBI_TokenDefined", resourceCulture);
            }
        }
        
        public static string ID_PowerBI_TokenNotDefined {
            get {
                return ResourceManager.GetString("ID_PowerBI_TokenNotDefined", resourceCulture);
            }
        }

        public static string ID_PowerBILogin {
            get {
                return ResourceManager.GetString("ID_PowerBILogin", resourceCulture);
            }
        }
        
        public static string ID_Role_Admin {
            get {
                return ResourceManager.GetString("ID_Role_Admin", resourceCulture);
            }
        }
        
        public static string ID_Role_User {
            get {
                return ResourceManager.GetString("ID_Role_User", resourceCulture);
            }
        }
        
        public static string ID_TokenLabel {
            get {
                return ResourceManager.GetString("ID_TokenLabel", resourceCulture);
            }
        }

        public static string ID_UserLabel {
            get {
                return ResourceManager.GetString("ID_UserLabel", resourceCulture);
            }
        }
        
        public static string ID_UserRole {
            get {
                return ResourceManager.GetString("ID_UserRole", resourceCulture);
            }
        }

        public static string ID_Waiting_Authentication {
            get {
                return ResourceManager.GetString("ID_Waiting_Authentication", resourceCulture);
            }
        }
        
        public static string ID_WarningPwd {
            get {
                return ResourceManager.GetString("ID_WarningPwd", resourceCulture);
            }
        }
        
        public static string ID_WinInfo {
            get {
                return ResourceManager.GetString("ID_WinInfo", resourceCulture);
            }
        }
        
        public static string OAuth2_ClientID {
            get {
                return ResourceManager.GetString("OAuth2_ClientID", resourceCulture);
            }
        }
        
        public static string OAuth2_ClientIDs {
            get {
                return ResourceManager.GetString("OAuth2_ClientIDs", resourceCulture);
            }
        }
        
        public static string OAuth2_ConfirmDelete {
            get {
                return ResourceManager.GetString("OAuth2_ConfirmDelete", resourceCulture);
            }
        }
        
        public static string OAuth2_ConfirmDeleteTxt {
            get {
                return ResourceManager.GetString("OAuth2_ConfirmDeleteTxt", resourceCulture);
            }
        }
        
        public static string OAuth2_CreateClientIDTitle {
            get {
                return ResourceManager.GetString("OAuth2_CreateClientIDTitle", resourceCulture);
            }
        }
        
        public static string OAuth2_CreationDate {
            get {
                return ResourceManager.GetString("OAuth2_CreationDate", resourceCulture);
            }
        }
        
        public static string OAuth2_CredentialsTitle {
            get {
                return ResourceManager.GetString("OAuth2_CredentialsTitle", resourceCulture);
            }
        }
        
        public static string OAuth2_Delete {
            get {
                return ResourceManager.GetString("OAuth2_Delete", resourceCulture);
            }
        }
        
        public static string OAuth2_Edit {
            get {
                return ResourceManager.GetString("OAuth2_Edit", resourceCulture);
            }
        }
        
        public static string OAuth2_EditClientIDTitle {
            get {
                return ResourceManager.GetString("OAuth2_EditClientIDTitle", resourceCulture);
            }
        }
        
        public static string OAuth2_EndPoint {
            get {
                return ResourceManager.GetString("OAuth2_EndPoint", resourceCulture);
            }
        }
        
        public static string OAuth2_JSOrigins {
            get {
                return ResourceManager.GetString("OAuth2_JSOrigins", resourceCulture);
            }
        }
        
        public static string OAuth2_JSOriginsDesc {
            get {
                return ResourceManager.GetString("OAuth2_JSOriginsDesc", resourceCulture);
            }
        }
        
        public static string OAuth2_NewClientID {
            get {
                return ResourceManager.GetString("OAuth2_NewClientID", resourceCulture);
            }
        }
        
        public static string OAuth2_RedirectUris {
            get {
                return ResourceManager.GetString("OAuth2_RedirectUris", resourceCulture);
            }
        }
        
        public static string OAuth2_RedirectUrisDesc {
            get {
                return ResourceManager.GetString("OAuth2_RedirectUrisDesc", resourceCulture);
            }
        }
        
        public static string UserID {
            get {
                return ResourceManager.GetString("UserID", resourceCulture);
            }
        }
        
        public static string VIEW_DisplayProductInfo {
            get {
                return ResourceManager.GetString("VIEW_DisplayProductInfo", resourceCulture);
            }
        }
        
        public static string VIEW_EnableOWCCube {
            get {
                return ResourceManager.GetString("VIEW_EnableOWCCube", resourceCulture);
            }
        }
        
        public static string VIEW_EnableOWCCube_Warning {
            get {
                return ResourceManager.GetString("VIEW_EnableOWCCube_Warning", resourceCulture);
            }
        }
        
        public static string VIEW_HomePageDefaultButton {
            get {
                return ResourceManager.GetString("VIEW_HomePageDefaultButton", resourceCulture);
            }
        }
        
        public static string VIEW_HomePageLabel {
            get {
                return ResourceManager.GetString("VIEW_HomePageLabel", resourceCulture);
            }
        }
        
        public static string VIEW_HomePagePlaceHolder {
            get {
                return ResourceManager.GetString("VIEW_HomePagePlaceHolder", resourceCulture);
            }
        }
        
        public static string VIEW_LanguageFormatsLabel {
            get {
                return ResourceManager.GetString("VIEW_LanguageFormatsLabel", resourceCulture);
            }
        }
        
        public static string VIEW_LanguageLabel {
            get {
                return ResourceManager.GetString("VIEW_LanguageLabel", resourceCulture);
            }
        }
        
        public static string VIEW_ThemeLabel {
            get {
                return ResourceManager.GetString("VIEW_ThemeLabel", resourceCulture);
            }
        }
    }
}
