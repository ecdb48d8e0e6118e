namespace Resources {
    using System;
    
    
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres choses, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.Resources", typeof(Resources).Assembly);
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
        ///   Recherche une chaîne localisée semblable à Abandonner.
        /// </summary>
        public static string Abort {
            get {
                return ResourceManager.GetString("Abort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ajouter.
        /// </summary>
        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Informations de Login datasources.
        /// </summary>
        public static string AdminPageTitle {
            get {
                return ResourceManager.GetString("AdminPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Retour à la page d&apos;accueil.
        /// </summary>
        public static string BackHome {
            get {
                return ResourceManager.GetString("BackHome", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Retour à la liste.
        /// </summary>
        public static string BackToItemList {
            get {
                return ResourceManager.GetString("BackToItemList", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;utilisateur sélectionné ne possède pas de login Data Source .
        /// </summary>
        public static string BadD7CookieID {
            get {
                return ResourceManager.GetString("BadD7CookieID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Paramètres URL incorrects.
        /// </summary>
        public static string BadURLParams {
            get {
                return ResourceManager.GetString("BadURLParams", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Code généré.
        /// </summary>
        public static string BigQuery_AuthCode {
            get {
                return ResourceManager.GetString("BigQuery_AuthCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vous devez générer un code d&apos;authentification pour utiliser WebVision .
        /// </summary>
        public static string BigQuery_AuthCodeRequired {
            get {
                return ResourceManager.GetString("BigQuery_AuthCodeRequired", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cliquez sur le bouton &quot;Génerer&quot; pour lancer l&apos;application d&apos;authentification Google dans la Console.
        /// </summary>
        public static string BigQuery_ClickGenerateLink {
            get {
                return ResourceManager.GetString("BigQuery_ClickGenerateLink", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Console Google Cloud .
        /// </summary>
        public static string BigQuery_CloudConsole {
            get {
                return ResourceManager.GetString("BigQuery_CloudConsole", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Générer .
        /// </summary>
        public static string BigQuery_Generate {
            get {
                return ResourceManager.GetString("BigQuery_Generate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Voir tous les projets .
        /// </summary>
        public static string BigQuery_GetProjects {
            get {
                return ResourceManager.GetString("BigQuery_GetProjects", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucun projet trouvé.
        /// </summary>
        public static string BigQuery_NoProjectFound {
            get {
                return ResourceManager.GetString("BigQuery_NoProjectFound", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à ID Projet.
        /// </summary>
        public static string BigQuery_ProjectID {
            get {
                return ResourceManager.GetString("BigQuery_ProjectID", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Calculer.
        /// </summary>
        public static string Calculate {
            get {
                return ResourceManager.GetString("Calculate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Annuler.
        /// </summary>
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ne peut pas contenir &apos;Exec&apos;.
        /// </summary>
        public static string CannotContainsExec0 {
            get {
                return ResourceManager.GetString("CannotContainsExec0", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Impossible d&apos;exporter {0}.
        /// </summary>
        public static string CannotExport {
            get {
                return ResourceManager.GetString("CannotExport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cellule.
        /// </summary>
        public static string Cell {
            get {
                return ResourceManager.GetString("Cell", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à VBS Excel Web Query a été copié dans le presse-papiers .
        /// </summary>
        public static string ConfirmCopyVBSToClipboard {
            get {
                return ResourceManager.GetString("ConfirmCopyVBSToClipboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Êtes-vous certain de vouloir supprimer ce niveau et ses relations ?.
        /// </summary>
        public static string ConfirmDeleteItem {
            get {
                return ResourceManager.GetString("ConfirmDeleteItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez confirmer le nouveau mot de passe.
        /// </summary>
        public static string ConfirmNewPwd {
            get {
                return ResourceManager.GetString("ConfirmNewPwd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Copier.
        /// </summary>
        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;URL du flux ATOM a été copiée dans le presse-papier .
        /// </summary>
        public static string CopyAtomFeedIntoClipboard {
            get {
                return ResourceManager.GetString("CopyAtomFeedIntoClipboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;URL du fichier GDataTable a été copiée dans le presse-papiers .
        /// </summary>
        public static string CopyGDataTableIntoClipboard {
            get {
                return ResourceManager.GetString("CopyGDataTableIntoClipboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;URL du fichier CookieD7 a été copiée dans le presse-papiers. .
        /// </summary>
        public static string CopyQlikViewIntoClipboard {
            get {
                return ResourceManager.GetString("CopyQlikViewIntoClipboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Copyright {0} - {1}.
        /// </summary>
        public static string Copyright {
            get {
                return ResourceManager.GetString("Copyright", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;URL a été copiée dans le presse-papiers .
        /// </summary>
        public static string CopyURLIntoClipboard {
            get {
                return ResourceManager.GetString("CopyURLIntoClipboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;URL du Excel Web Query a été copiée dans le presse-papiers .
        /// </summary>
        public static string CopyWebQueryIntoClipboard {
            get {
                return ResourceManager.GetString("CopyWebQueryIntoClipboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;Url de la requête XML .
        /// </summary>
        public static string CopyXMLQuery {
            get {
                return ResourceManager.GetString("CopyXMLQuery", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tableau de bord.
        /// </summary>
        public static string CREATE_Dashboard {
            get {
                return ResourceManager.GetString("CREATE_Dashboard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tableau croisé.
        /// </summary>
        public static string CREATE_PivotTable {
            get {
                return ResourceManager.GetString("CREATE_PivotTable", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Création.
        /// </summary>
        public static string CREATE_Section_Title {
            get {
                return ResourceManager.GetString("CREATE_Section_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Création.
        /// </summary>
        public static string Creation {
            get {
                return ResourceManager.GetString("Creation", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cube.
        /// </summary>
        public static string CubeName {
            get {
                return ResourceManager.GetString("CubeName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Déconnexion.
        /// </summary>
        public static string CurrentUser_Logout {
            get {
                return ResourceManager.GetString("CurrentUser_Logout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Datasource.
        /// </summary>
        public static string DataSource {
            get {
                return ResourceManager.GetString("DataSource", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cliquez sur le bouton [+] pour ajouter des logins datasources .
        /// </summary>
        public static string DataSourceLogin_Add {
            get {
                return ResourceManager.GetString("DataSourceLogin_Add", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aucune donnée disponible .
        /// </summary>
        public static string DataSourceLogin_NoData {
            get {
                return ResourceManager.GetString("DataSourceLogin_NoData", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Date.
        /// </summary>
        public static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez rentrer une date valide.
        /// </summary>
        public static string DateErrorMessage {
            get {
                return ResourceManager.GetString("DateErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Services.
        /// </summary>
        public static string DefaultPageTitle {
            get {
                return ResourceManager.GetString("DefaultPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Feuille.
        /// </summary>
        public static string DefaultSheetName {
            get {
                return ResourceManager.GetString("DefaultSheetName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Supprimer.
        /// </summary>
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Description.
        /// </summary>
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Répertoire de destination.
        /// </summary>
        public static string DirDest {
            get {
                return ResourceManager.GetString("DirDest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Merci de ne pas supprimer l&apos;élément &apos;Everybody&apos;.
        /// </summary>
        public static string DoNotDelete {
            get {
                return ResourceManager.GetString("DoNotDelete", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez rentrer un nombre valide.
        /// </summary>
        public static string DoubleErrorMessage {
            get {
                return ResourceManager.GetString("DoubleErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Impossible de définir un login/mot de passe vide .
        /// </summary>
        public static string DS_EmptyLoginNotAllowed {
            get {
                return ResourceManager.GetString("DS_EmptyLoginNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Modifier les  mise en avant.
        /// </summary>
        public static string EditHighlightsPageTitle {
            get {
                return ResourceManager.GetString("EditHighlightsPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Modifier les informations de la page d&apos;accueil.
        /// </summary>
        public static string EditInfosPageTitle {
            get {
                return ResourceManager.GetString("EditInfosPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Modifier les flux rss.
        /// </summary>
        public static string EditRSSPageTitle {
            get {
                return ResourceManager.GetString("EditRSSPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Modifier.
        /// </summary>
        public static string EditTask {
            get {
                return ResourceManager.GetString("EditTask", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Une erreur s&apos;est produite.
        /// </summary>
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Revenir à la page d&apos;acceuil.
        /// </summary>
        public static string Error_BackToHome {
            get {
                return ResourceManager.GetString("Error_BackToHome", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Détails de l&apos;erreur.
        /// </summary>
        public static string Error_Details {
            get {
                return ResourceManager.GetString("Error_Details", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur lors du chargement du menu.
        /// </summary>
        public static string Error_Menu_Loading {
            get {
                return ResourceManager.GetString("Error_Menu_Loading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Message d&apos;erreur : .
        /// </summary>
        public static string Error_Message {
            get {
                return ResourceManager.GetString("Error_Message", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur lors de la création d&apos;un répertoire partagé .
        /// </summary>
        public static string Error_NoSharedFolder {
            get {
                return ResourceManager.GetString("Error_NoSharedFolder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Message d&apos;erreur généré par : .
        /// </summary>
        public static string Error_Source {
            get {
                return ResourceManager.GetString("Error_Source", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Stack trace .
        /// </summary>
        public static string Error_Stack {
            get {
                return ResourceManager.GetString("Error_Stack", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Attention!.
        /// </summary>
        public static string Error_Warning {
            get {
                return ResourceManager.GetString("Error_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur lors du chargement des valeurs.
        /// </summary>
        public static string ErrorLoadValues {
            get {
                return ResourceManager.GetString("ErrorLoadValues", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur.
        /// </summary>
        public static string ErrorPageTitle {
            get {
                return ResourceManager.GetString("ErrorPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tout le monde.
        /// </summary>
        public static string Everybody {
            get {
                return ResourceManager.GetString("Everybody", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;exportation a été annulée .
        /// </summary>
        public static string ExportAborted {
            get {
                return ResourceManager.GetString("ExportAborted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Export terminé hors délai.
        /// </summary>
        public static string ExportTimeout {
            get {
                return ResourceManager.GetString("ExportTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nom du fichier de destination .
        /// </summary>
        public static string FileDest {
            get {
                return ResourceManager.GetString("FileDest", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nom du fichier.
        /// </summary>
        public static string Filename {
            get {
                return ResourceManager.GetString("Filename", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Terminer.
        /// </summary>
        public static string Finish {
            get {
                return ResourceManager.GetString("Finish", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Dossier.
        /// </summary>
        public static string Folder {
            get {
                return ResourceManager.GetString("Folder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Graphiques issus de requêtes SQL.
        /// </summary>
        public static string GChartsPageTile {
            get {
                return ResourceManager.GetString("GChartsPageTile", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Page d&apos;accueil.
        /// </summary>
        public static string GLOBAL_HomePage {
            get {
                return ResourceManager.GetString("GLOBAL_HomePage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à %CATEGORIE%.
        /// </summary>
        public static string HomePageCategory {
            get {
                return ResourceManager.GetString("HomePageCategory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à &lt;h1&gt;Votre service aura de la personnalité !&lt;/h1&gt;
        ///
        ///Grâce à Web Vision, vous générez vos propres services d&apos;accès aux données. Déployables sur le Web, portables, et 100% intégrables au SI par simple script. Support des principaux outils du marché.
        ///
        ///Hébergement illimité Libre accès à votre site 24h/24 7j/7
        ///Service 100% personnalisable Pas de publicités, services adaptés uniquement à vos besoins
        ///100% Cloud Aucune limitation d&apos;accès, vous et vos publics disposez de vos accès en tous lieux et sur tous supports
        ///Gestion des droits d&apos;accès Sécurisé par défaut, vous disposez d&apos;un contrôle total aux accès
        ///Performance Service reposant sur DataViews d&apos;Excel
        ///Fiabilité et s [le reste de la chaîne a été tronqué]&quot;;.
        /// </summary>
        public static string HomePageDefaultDesc {
            get {
                return ResourceManager.GetString("HomePageDefaultDesc", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vos services.
        /// </summary>
        public static string HomePageDefaultTitle {
            get {
                return ResourceManager.GetString("HomePageDefaultTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Icône.
        /// </summary>
        public static string Icon {
            get {
                return ResourceManager.GetString("Icon", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Information.
        /// </summary>
        public static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Web Vision n&apos;a pas pu charger les libraires Excel. Voulez-vous les installer maintenant sur votre serveur ?.
        /// </summary>
        public static string InstallWebVisionQuestion {
            get {
                return ResourceManager.GetString("InstallWebVisionQuestion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Connexion au Portail non autorisée. Verifiez vos login/mot de passe..
        /// </summary>
        public static string InvalidLogin {
            get {
                return ResourceManager.GetString("InvalidLogin", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Connexion non autorisée. Vous devez saisir correctement votre Code Anti-Spam..
        /// </summary>
        public static string InvalidLoginCheckCode {
            get {
                return ResourceManager.GetString("InvalidLoginCheckCode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Le nouveau mot de passe ne correspond pas au mot de passe actuel .
        /// </summary>
        public static string InvalidPwd {
            get {
                return ResourceManager.GetString("InvalidPwd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Â© Informations produit et licence.
        /// </summary>
        public static string License {
            get {
                return ResourceManager.GetString("License", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Durée de vie.
        /// </summary>
        public static string Lifetime {
            get {
                return ResourceManager.GetString("Lifetime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à CheckCode.
        /// </summary>
        public static string LOGIN_CheckCode_Label {
            get {
                return ResourceManager.GetString("LOGIN_CheckCode_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pictogramme.
        /// </summary>
        public static string LOGIN_Pictogram {
            get {
                return ResourceManager.GetString("LOGIN_Pictogram", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Pictogramme.
        /// </summary>
        public static string LOGIN_Pictogram_Label {
            get {
                return ResourceManager.GetString("LOGIN_Pictogram_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nom d&apos;utilisateur.
        /// </summary>
        public static string LOGIN_UserName_Label {
            get {
                return ResourceManager.GetString("LOGIN_UserName_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Connexion non autorisée depuis votre adresse IP.
        /// </summary>
        public static string LoginNotAllowed {
            get {
                return ResourceManager.GetString("LoginNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Connexion.
        /// </summary>
        public static string LoginPageTitle {
            get {
                return ResourceManager.GetString("LoginPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Merci d&apos;avoir utilisé notre portail.
        /// </summary>
        public static string Logout_Thanks {
            get {
                return ResourceManager.GetString("Logout_Thanks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Votre session a été fermée .
        /// </summary>
        public static string Logout_UserDisconnected {
            get {
                return ResourceManager.GetString("Logout_UserDisconnected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à L&apos;intérêt de cette classe servant de référence, la fonctionnalité est uniquement réservée à la version supérieure v5.
        /// </summary>
        public static string LongErrorMessage {
            get {
                return ResourceManager.GetString("LongErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Menus.
        /// </summary>
        public static string MENUS_Menus {
            get {
                return ResourceManager.GetString("MENUS_Menus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Exécuter.
        /// </summary>
        public static string MENUS_Run {
            get {
                return ResourceManager.GetString("MENUS_Run", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Menus.
        /// </summary>
        public static string MENUS_Section_Title {
            get {
                return ResourceManager.GetString("MENUS_Section_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Modification.
        /// </summary>
        public static string Modification {
            get {
                return ResourceManager.GetString("Modification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nom.
        /// </summary>
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nouveau mot de passe.
        /// </summary>
        public static string NewPwd {
            get {
                return ResourceManager.GetString("NewPwd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Les nouveaux mots de passe ne correspondent pas .
        /// </summary>
        public static string NewPwdsDontMatch {
            get {
                return ResourceManager.GetString("NewPwdsDontMatch", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Suivant.
        /// </summary>
        public static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nous sommes désolés mais votre navigateur ne supporte pas cette fonctionnalité.
        /// </summary>
        public static string NotSupportedByBrowser {
            get {
                return ResourceManager.GetString("NotSupportedByBrowser", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à OK.
        /// </summary>
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ancien mot de passe.
        /// </summary>
        public static string OldPwd {
            get {
                return ResourceManager.GetString("OldPwd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Vous n&apos;avez pas les droits pour voir cette page.
        /// </summary>
        public static string PageForbidden {
            get {
                return ResourceManager.GetString("PageForbidden", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Authentification.
        /// </summary>
        public static string PARAMETERS_Authentication {
            get {
                return ResourceManager.GetString("PARAMETERS_Authentication", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Utilisateurs connectés.
        /// </summary>
        public static string PARAMETERS_Connected_Users {
            get {
                return ResourceManager.GetString("PARAMETERS_Connected_Users", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Favoris.
        /// </summary>
        public static string PARAMETERS_Favorites {
            get {
                return ResourceManager.GetString("PARAMETERS_Favorites", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Paramétrage.
        /// </summary>
        public static string PARAMETERS_Section_Title {
            get {
                return ResourceManager.GetString("PARAMETERS_Section_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Affichage.
        /// </summary>
        public static string PARAMETERS_View {
            get {
                return ResourceManager.GetString("PARAMETERS_View", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à {0} : saisie obligatoire.
        /// </summary>
        public static string ParamMandatoryValue {
            get {
                return ResourceManager.GetString("ParamMandatoryValue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mot de passe.
        /// </summary>
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mot de passe.
        /// </summary>
        public static string Password_Label {
            get {
                return ResourceManager.GetString("Password_Label", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez patienter.
        /// </summary>
        public static string PleaseWait {
            get {
                return ResourceManager.GetString("PleaseWait", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Aperçu.
        /// </summary>
        public static string Preview {
            get {
                return ResourceManager.GetString("Preview", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Imprimer.
        /// </summary>
        public static string Print {
            get {
                return ResourceManager.GetString("Print", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Produit.
        /// </summary>
        public static string Product {
            get {
                return ResourceManager.GetString("Product", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Flux et boucles.
        /// </summary>
        public static string PUBLISH_Flows {
            get {
                return ResourceManager.GetString("PUBLISH_Flows", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Publication.
        /// </summary>
        public static string PUBLISH_Section_Title {
            get {
                return ResourceManager.GetString("PUBLISH_Section_Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Flux Atom.
        /// </summary>
        public static string PUPLISH_EditRSS {
            get {
                return ResourceManager.GetString("PUPLISH_EditRSS", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Renommer.
        /// </summary>
        public static string Rename {
            get {
                return ResourceManager.GetString("Rename", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Nom du tableau ou du graphique.
        /// </summary>
        public static string ReportName {
            get {
                return ResourceManager.GetString("ReportName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Enregistrer.
        /// </summary>
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Désactivé.
        /// </summary>
        public static string Schedule_Disabled {
            get {
                return ResourceManager.GetString("Schedule_Disabled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à En attente d&apos;exécution.
        /// </summary>
        public static string Schedule_Queued {
            get {
                return ResourceManager.GetString("Schedule_Queued", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Prêt.
        /// </summary>
        public static string Schedule_Ready {
            get {
                return ResourceManager.GetString("Schedule_Ready", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur lors de l&apos;exécution {0}. Voir le log pour plus de détails..
        /// </summary>
        public static string Schedule_Run_Error {
            get {
                return ResourceManager.GetString("Schedule_Run_Error", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à En cours d&apos;exécution ({0} %) ({1}).
        /// </summary>
        public static string Schedule_Running {
            get {
                return ResourceManager.GetString("Schedule_Running", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Inconnu.
        /// </summary>
        public static string Schedule_Unknown {
            get {
                return ResourceManager.GetString("Schedule_Unknown", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Gestion des schedules.
        /// </summary>
        public static string SchedulePageTitle {
            get {
                return ResourceManager.GetString("SchedulePageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Schedules.
        /// </summary>
        public static string SchedulesNode {
            get {
                return ResourceManager.GetString("SchedulesNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Autoriser l&apos;importation d&apos;un Excel Web Query.
        /// </summary>
        public static string SelectWebQueryArea {
            get {
                return ResourceManager.GetString("SelectWebQueryArea", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Session expirée ou utilisateur déconnecté :.
        /// </summary>
        public static string SessionTimeout {
            get {
                return ResourceManager.GetString("SessionTimeout", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez sélectionner les autres groupes ou utilisateurs pour la liste.
        /// </summary>
        public static string SetGroupsOrUsers {
            get {
                return ResourceManager.GetString("SetGroupsOrUsers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Sévérité.
        /// </summary>
        public static string Severity {
            get {
                return ResourceManager.GetString("Severity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Feuille.
        /// </summary>
        public static string Sheet {
            get {
                return ResourceManager.GetString("Sheet", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Taille.
        /// </summary>
        public static string Size {
            get {
                return ResourceManager.GetString("Size", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Les dashboards ne sont pas activés .
        /// </summary>
        public static string SSD_Dashboards_NotAllowed {
            get {
                return ResourceManager.GetString("SSD_Dashboards_NotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Ne plus montrer cette page.
        /// </summary>
        public static string Start_NoMoreDisplay {
            get {
                return ResourceManager.GetString("Start_NoMoreDisplay", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Annulé.
        /// </summary>
        public static string Status_Cancelled {
            get {
                return ResourceManager.GetString("Status_Cancelled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Annulation en cours.
        /// </summary>
        public static string Status_Cancelling {
            get {
                return ResourceManager.GetString("Status_Cancelling", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à En cours d&apos;exécution ({0}).
        /// </summary>
        public static string Status_Running {
            get {
                return ResourceManager.GetString("Status_Running", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Support.
        /// </summary>
        public static string Support {
            get {
                return ResourceManager.GetString("Support", resourceCulture);
            }
        }
        
        public static string SupportAddress {
            get {
                return ResourceManager.GetString("SupportAddress", resourceCulture);
            }
        }
        
        public static string SupportCompany {
            get {
                return ResourceManager.GetString("SupportCompany", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Contact.
        /// </summary>
        public static string SupportContact {
            get {
                return ResourceManager.GetString("SupportContact", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Informations du support.
        /// </summary>
        public static string SupportInfo {
            get {
                return ResourceManager.GetString("SupportInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Mail :.
        /// </summary>
        public static string SupportMail {
            get {
                return ResourceManager.GetString("SupportMail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Téléphone :.
        /// </summary>
        public static string SupportPhone {
            get {
                return ResourceManager.GetString("SupportPhone", resourceCulture);
            }
        }
        
        public static string SupportWebSite {
            get {
                return ResourceManager.GetString("SupportWebSite", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Cible.
        /// </summary>
        public static string Target {
            get {
                return ResourceManager.GetString("Target", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Gestion des tâches d&apos;exécution.
        /// </summary>
        public static string TaskPageTitle {
            get {
                return ResourceManager.GetString("TaskPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Tâches d&apos;exécution.
        /// </summary>
        public static string TasksNode {
            get {
                return ResourceManager.GetString("TasksNode", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Gestion des tâches d&apos;exécution.
        /// </summary>
        public static string TasksPageTitle {
            get {
                return ResourceManager.GetString("TasksPageTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Conditions.
        /// </summary>
        public static string TermsConditions {
            get {
                return ResourceManager.GetString("TermsConditions", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Texte.
        /// </summary>
        public static string Text {
            get {
                return ResourceManager.GetString("Text", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Miniature.
        /// </summary>
        public static string Thumbnail {
            get {
                return ResourceManager.GetString("Thumbnail", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez rentrer une heure valide.
        /// </summary>
        public static string TimeErrorMessage {
            get {
                return ResourceManager.GetString("TimeErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Veuillez rentrer un timestamp valide.
        /// </summary>
        public static string TimestampErrorMessage {
            get {
                return ResourceManager.GetString("TimestampErrorMessage", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Titre.
        /// </summary>
        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Adresse IP inconnue.
        /// </summary>
        public static string UnknownIP {
            get {
                return ResourceManager.GetString("UnknownIP", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à En cours de téléchargement.
        /// </summary>
        public static string Uploading {
            get {
                return ResourceManager.GetString("Uploading", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Téléchargement non autorisé.
        /// </summary>
        public static string UploadNotAllowed {
            get {
                return ResourceManager.GetString("UploadNotAllowed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à URL.
        /// </summary>
        public static string URL {
            get {
                return ResourceManager.GetString("URL", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Utilisateur.
        /// </summary>
        public static string User {
            get {
                return ResourceManager.GetString("User", resourceCulture);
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
        ///   Recherche une chaîne localisée semblable à Informations utilisateur.
        /// </summary>
        public static string UserInformations {
            get {
                return ResourceManager.GetString("UserInformations", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Utilisateurs.
        /// </summary>
        public static string Users {
            get {
                return ResourceManager.GetString("Users", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Attention!.
        /// </summary>
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La page contient des modifications non enregistrées, veuillez sauvegarder votre travail. .
        /// </summary>
        public static string WarningUnsaved {
            get {
                return ResourceManager.GetString("WarningUnsaved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Web Vision Portal.
        /// </summary>
        public static string WebPortal {
            get {
                return ResourceManager.GetString("WebPortal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à La requête Web Query est trop longue .
        /// </summary>
        public static string WebQueryTooLong {
            get {
                return ResourceManager.GetString("WebQueryTooLong", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Erreur de chargement du fichier. Veuillez relancer la génération du fichier dans votre classeur Excel, et re-exporter ce nouveau fichier. Merci..
        /// </summary>
        public static string WFV_LoadError {
            get {
                return ResourceManager.GetString("WFV_LoadError", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Zone.
        /// </summary>
        public static string Zone {
            get {
                return ResourceManager.GetString("Zone", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Recherche une chaîne localisée semblable à Zones.
        /// </summary>
        public static string Zones {
            get {
                return ResourceManager.GetString("Zones", resourceCulture);
            }
        }
    }
}
