namespace Resources {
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
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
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
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Informations de licence.
        /// </summary>
        public static string ADMIN_LicenseInfoHeader {
            get {
                return ResourceManager.GetString("ADMIN_LicenseInfoHeader", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Appliquer.
        /// </summary>
        public static string Apply {
            get {
                return ResourceManager.GetString("Apply", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Voulez-vous déconnecter cet utilisateur ?.
        /// </summary>
        public static string ConfirmDisconnectUser {
            get {
                return ResourceManager.GetString("ConfirmDisconnectUser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez confirmer la désactivation IP : {0} .
        /// </summary>
        public static string ConfirmUnactiveIP {
            get {
                return ResourceManager.GetString("ConfirmUnactiveIP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter à mes favoris.
        /// </summary>
        public static string FAVORITES_Add {
            get {
                return ResourceManager.GetString("FAVORITES_Add", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajout dans les favoris effectué.
        /// </summary>
        public static string FAVORITES_AddOK {
            get {
                return ResourceManager.GetString("FAVORITES_AddOK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Êtes-vous certain de vouloir supprimer ce favori ?.
        /// </summary>
        public static string FAVORITES_ConfirmDeleteText {
            get {
                return ResourceManager.GetString("FAVORITES_ConfirmDeleteText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer.
        /// </summary>
        public static string FAVORITES_Delete {
            get {
                return ResourceManager.GetString("FAVORITES_Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Affichage des boutons.
        /// </summary>
        public static string FAVORITES_DisplayTooltip {
            get {
                return ResourceManager.GetString("FAVORITES_DisplayTooltip", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Modifier mes favoris.
        /// </summary>
        public static string FAVORITES_Edit {
            get {
                return ResourceManager.GetString("FAVORITES_Edit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Un favori avec ce nom existe déjà..
        /// </summary>
        public static string FAVORITES_ErrorDuplicate {
            get {
                return ResourceManager.GetString("FAVORITES_ErrorDuplicate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le titre ne peut pas être vide..
        /// </summary>
        public static string FAVORITES_ErrorTitleEmpty {
            get {
                return ResourceManager.GetString("FAVORITES_ErrorTitleEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;URL ne peut pas être vide..
        /// </summary>
        public static string FAVORITES_ErrorURLEmpty {
            get {
                return ResourceManager.GetString("FAVORITES_ErrorURLEmpty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à c:\images\favorisb.png.
        /// </summary>
        public static string FAVORITES_ImagePlaceHolder {
            get {
                return ResourceManager.GetString("FAVORITES_ImagePlaceHolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter la page courante à mes favoris.
        /// </summary>
        public static string FAVORITES_MarkPage {
            get {
                return ResourceManager.GetString("FAVORITES_MarkPage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ouvrir dans le cadre parent.
        /// </summary>
        public static string FAVORITES_OpenCurrentFrame {
            get {
                return ResourceManager.GetString("FAVORITES_OpenCurrentFrame", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ouvrir dans une nouvelle fenêtre.
        /// </summary>
        public static string FAVORITES_OpenNewWindow {
            get {
                return ResourceManager.GetString("FAVORITES_OpenNewWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ouvrir en plein écran.
        /// </summary>
        public static string FAVORITES_OpenTopWindow {
            get {
                return ResourceManager.GetString("FAVORITES_OpenTopWindow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Apparition sur le portail.
        /// </summary>
        public static string FAVORITES_PromptLabel {
            get {
                return ResourceManager.GetString("FAVORITES_PromptLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Propriétés du favori.
        /// </summary>
        public static string FAVORITES_Properties {
            get {
                return ResourceManager.GetString("FAVORITES_Properties", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Changer de mot de passe.
        /// </summary>
        public static string ID_ChangePassword {
            get {
                return ResourceManager.GetString("ID_ChangePassword", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Informations DataView.
        /// </summary>
        public static string ID_DVInfo {
            get {
                return ResourceManager.GetString("ID_DVInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Groupes.
        /// </summary>
        public static string ID_GroupsLabel {
            get {
                return ResourceManager.GetString("ID_GroupsLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Connexions par base de données.
        /// </summary>
        public static string ID_ManageDataSourceLogins {
            get {
                return ResourceManager.GetString("ID_ManageDataSourceLogins", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Login Office 365 ou PowerBI.
        /// </summary>
        public static string ID_PowerBILogin {
            get {
                return ResourceManager.GetString("ID_PowerBILogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Administrateur.
        /// </summary>
        public static string ID_Role_Admin {
            get {
                return ResourceManager.GetString("ID_Role_Admin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Utilisateur.
        /// </summary>
        public static string ID_Role_User {
            get {
                return ResourceManager.GetString("ID_Role_User", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Utilisateur.
        /// </summary>
        public static string ID_UserLabel {
            get {
                return ResourceManager.GetString("ID_UserLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Rôle.
        /// </summary>
        public static string ID_UserRole {
            get {
                return ResourceManager.GetString("ID_UserRole", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vous devez changer votre mot de passe au plus vite..
        /// </summary>
        public static string ID_WarningPwd {
            get {
                return ResourceManager.GetString("ID_WarningPwd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Informations sur le poste.
        /// </summary>
        public static string ID_WinInfo {
            get {
                return ResourceManager.GetString("ID_WinInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Identifiant.
        /// </summary>
        public static string UserID {
            get {
                return ResourceManager.GetString("UserID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Afficher informations produit.
        /// </summary>
        public static string VIEW_DisplayProductInfo {
            get {
                return ResourceManager.GetString("VIEW_DisplayProductInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Autoriser les cubes OWC.
        /// </summary>
        public static string VIEW_EnableOWCCube {
            get {
                return ResourceManager.GetString("VIEW_EnableOWCCube", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nécessite l&apos;installation du plugin ActiveX avant activation.
        ///Vous devez redémarrer Internet Explorer pour que ce paramètre soit pris en compte..
        /// </summary>
        public static string VIEW_EnableOWCCube_Warning {
            get {
                return ResourceManager.GetString("VIEW_EnableOWCCube_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Par défaut.
        /// </summary>
        public static string VIEW_HomePageDefaultButton {
            get {
                return ResourceManager.GetString("VIEW_HomePageDefaultButton", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Page d&apos;accueil sur le portail.
        /// </summary>
        public static string VIEW_HomePageLabel {
            get {
                return ResourceManager.GetString("VIEW_HomePageLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Page d&apos;accueil.
        /// </summary>
        public static string VIEW_HomePagePlaceHolder {
            get {
                return ResourceManager.GetString("VIEW_HomePagePlaceHolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Formats de langue.
        /// </summary>
        public static string VIEW_LanguageFormatsLabel {
            get {
                return ResourceManager.GetString("VIEW_LanguageFormatsLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Langue.
        /// </summary>
        public static string VIEW_LanguageLabel {
            get {
                return ResourceManager.GetString("VIEW_LanguageLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Thème.
        /// </summary>
        public static string VIEW_ThemeLabel {
            get {
                return ResourceManager.GetString("VIEW_ThemeLabel", resourceCulture);
            }
        }
    }
}
