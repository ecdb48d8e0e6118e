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
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager utilisée par cette classe.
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
        
        public static string Abort {
            get {
                return ResourceManager.GetString("Abort", resourceCulture);
            }
        }
        
        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }
        
        public static string AdminPageTitle {
            get {
                return ResourceManager.GetString("AdminPageTitle", resourceCulture);
            }
        }
        
        public static string BackHome {
            get {
                return ResourceManager.GetString("BackHome", resourceCulture);
            }
        }
        
        public static string BackToItemList {
            get {
                return ResourceManager.GetString("BackToItemList", resourceCulture);
            }
        }
        
        public static string BadD7CookieID {
            get {
                return ResourceManager.GetString("BadD7CookieID", resourceCulture);
            }
        }
        
        public static string BadURLParams {
            get {
                return ResourceManager.GetString("BadURLParams", resourceCulture);
            }
        }
        
        public static string BigQuery_AuthCode {
            get {
                return ResourceManager.GetString("BigQuery_AuthCode", resourceCulture);
            }
        }
        
        public static string BigQuery_AuthCodeRequired {
            get {
                return ResourceManager.GetString("BigQuery_AuthCodeRequired", resourceCulture);
            }
        }
        
        public static string BigQuery_ClickGenerateLink {
            get {
                return ResourceManager.GetString("BigQuery_ClickGenerateLink", resourceCulture);
            }
        }
        
        public static string BigQuery_CloudConsole {
            get {
                return ResourceManager.GetString("BigQuery_CloudConsole", resourceCulture);
            }
        }
        
        public static string BigQuery_Generate {
            get {
                return ResourceManager.GetString("BigQuery_Generate", resourceCulture);
            }
        }
        
        public static string BigQuery_GetProjects {
            get {
                return ResourceManager.GetString("BigQuery_GetProjects", resourceCulture);
            }
        }
        
        public static string BigQuery_NoProjectFound {
            get {
                return ResourceManager.GetString("BigQuery_NoProjectFound", resourceCulture);
            }
        }
        
        public static string BigQuery_ProjectID {
            get {
                return ResourceManager.GetString("BigQuery_ProjectID", resourceCulture);
            }
        }
        
        public static string Calculate {
            get {
                return ResourceManager.GetString("Calculate", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string CannotContainsExec0 {
            get {
                return ResourceManager.GetString("CannotContainsExec0", resourceCulture);
            }
        }
        
        public static string CannotExport {
            get {
                return ResourceManager.GetString("CannotExport", resourceCulture);
            }
        }
        
        public static string Cell {
            get {
                return ResourceManager.GetString("Cell", resourceCulture);
            }
        }
        
        public static string ConfirmCopyVBSToClipboard {
            get {
                return ResourceManager.GetString("ConfirmCopyVBSToClipboard", resourceCulture);
            }
        }
        
        public static string ConfirmDeleteItem {
            get {
                return ResourceManager.GetString("ConfirmDeleteItem", resourceCulture);
            }
        }
        
        public static string ConfirmNewPwd {
            get {
                return ResourceManager.GetString("ConfirmNewPwd", resourceCulture);
            }
        }
        
        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        public static string CopyAtomFeedIntoClipboard {
            get {
                return ResourceManager.GetString("CopyAtomFeedIntoClipboard", resourceCulture);
            }
        }
        
        public static string CopyGDataTableIntoClipboard {
            get {
                return ResourceManager.GetString("CopyGDataTableIntoClipboard", resourceCulture);
            }
        }
        
        public static string CopyQlikViewIntoClipboard {
            get {
                return ResourceManager.GetString("CopyQlikViewIntoClipboard", resourceCulture);
            }
        }
        
        public static string Copyright {
            get {
                return ResourceManager.GetString("Copyright", resourceCulture);
            }
        }
        
        public static string CopyURLIntoClipboard {
            get {
                return ResourceManager.GetString("CopyURLIntoClipboard", resourceCulture);
            }
        }
        
        public static string CopyWebQueryIntoClipboard {
            get {
                return ResourceManager.GetString("CopyWebQueryIntoClipboard", resourceCulture);
            }
        }
        
        public static string CopyXMLQuery {
            get {
                return ResourceManager.GetString("CopyXMLQuery", resourceCulture);
            }
        }
        
        public static string CREATE_Dashboard {
            get {
                return ResourceManager.GetString("CREATE_Dashboard", resourceCulture);
            }
        }
        
        public static string CREATE_PivotTable {
            get {
                return ResourceManager.GetString("CREATE_PivotTable", resourceCulture);
            }
        }
        
        public static string CREATE_Section_Title {
            get {
                return ResourceManager.GetString("CREATE_Section_Title", resourceCulture);
            }
        }
        
        public static string Creation {
            get {
                return ResourceManager.GetString("Creation", resourceCulture);
            }
        }
        
        public static string CubeName {
            get {
                return ResourceManager.GetString("CubeName", resourceCulture);
            }
        }
        
        public static string CurrentUser_Logout {
            get {
                return ResourceManager.GetString("CurrentUser_Logout", resourceCulture);
            }
        }
        
        public static string DataSource {
            get {
                return ResourceManager.GetString("DataSource", resourceCulture);
            }
        }
        
        public static string DataSourceLogin_Add {
            get {
                return ResourceManager.GetString("DataSourceLogin_Add", resourceCulture);
            }
        }
        
        public static string DataSourceLogin_NoData {
            get {
                return ResourceManager.GetString("DataSourceLogin_NoData", resourceCulture);
            }
        }
        
        public static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        
        public static string DateErrorMessage {
            get {
                return ResourceManager.GetString("DateErrorMessage", resourceCulture);
            }
        }
        
        public static string DefaultPageTitle {
            get {
                return ResourceManager.GetString("DefaultPageTitle", resourceCulture);
            }
        }
        
        public static string DefaultSheetName {
            get {
                return ResourceManager.GetString("DefaultSheetName", resourceCulture);
            }
        }
        
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        public static string DirDest {
            get {
                return ResourceManager.GetString("DirDest", resourceCulture);
            }
        }
        
        public static string DoNotDelete {
            get {
                return ResourceManager.GetString("DoNotDelete", resourceCulture);
            }
        }
        
        public static string DoubleErrorMessage {
            get {
                return ResourceManager.GetString("DoubleErrorMessage", resourceCulture);
            }
        }
        
        public static string DS_EmptyLoginNotAllowed {
            get {
                return ResourceManager.GetString("DS_EmptyLoginNotAllowed", resourceCulture);
            }
        }
        
        public static string EditRSSPageTitle {
            get {
                return ResourceManager.GetString("EditRSSPageTitle", resourceCulture);
            }
        }
        
        public static string EditTask {
            get {
                return ResourceManager.GetString("EditTask", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string Error_BackToHome {
            get {
                return ResourceManager.GetString("Error_BackToHome", resourceCulture);
            }
        }
        
        public static string Error_Details {
            get {
                return ResourceManager.GetString("Error_Details", resourceCulture);
            }
        }
        
        public static string Error_Menu_Loading {
            get {
                return ResourceManager.GetString("Error_Menu_Loading", resourceCulture);
            }
        }
        
        public static string Error_Message {
            get {
                return ResourceManager.GetString("Error_Message", resourceCulture);
            }
        }
        
        public static string Error_NoSharedFolder {
            get {
                return ResourceManager.GetString("Error_NoSharedFolder", resourceCulture);
            }
        }
        
        public static string Error_Source {
            get {
                return ResourceManager.GetString("Error_Source", resourceCulture);
            }
        }
        
        public static string Error_Stack {
            get {
                return ResourceManager.GetString("Error_Stack", resourceCulture);
            }
        }
        
        public static string Error_Warning {
            get {
                return ResourceManager.GetString("Error_Warning", resourceCulture);
            }
        }
        
        public static string ErrorLoadValues {
            get {
                return ResourceManager.GetString("ErrorLoadValues", resourceCulture);
            }
        }
        
        public static string ErrorPageTitle {
            get {
                return ResourceManager.GetString("ErrorPageTitle", resourceCulture);
            }
        }
        
        public static string Everybody {
            get {
                return ResourceManager.GetString("Everybody", resourceCulture);
            }
        }
        
        public static string ExportAborted {
            get {
                return ResourceManager.GetString("ExportAborted", resourceCulture);
            }
        }
        
        public static string ExportTimeout {
            get {
                return ResourceManager.GetString("ExportTimeout", resourceCulture);
            }
        }
        
        public static string FileDest {
            get {
                return ResourceManager.GetString("FileDest", resourceCulture);
            }
        }
        
        public static string Filename {
            get {
                return ResourceManager.GetString("Filename", resourceCulture);
            }
        }
        
        public static string Finish {
            get {
                return ResourceManager.GetString("Finish", resourceCulture);
            }
        }
        
        public static string Folder {
            get {
                return ResourceManager.GetString("Folder", resourceCulture);
            }
        }
        
        public static string GChartsPageTile {
            get {
                return ResourceManager.GetString("GChartsPageTile", resourceCulture);
            }
        }
        
        public static string GLOBAL_HomePage {
            get {
                return ResourceManager.GetString("GLOBAL_HomePage", resourceCulture);
            }
        }
        
        public static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }
        
        public static string Groups {
            get {
                return ResourceManager.GetString("Groups", resourceCulture);
            }
        }
        
        public static string HomePageCategory {
            get {
                return ResourceManager.GetString("HomePageCategory", resourceCulture);
            }
        }
        
        public static string HomePageDefaultDesc {
            get {
                return ResourceManager.GetString("HomePageDefaultDesc", resourceCulture);
            }
        }
        
        public static string HomePageDefaultTitle {
            get {
                return ResourceManager.GetString("HomePageDefaultTitle", resourceCulture);
            }
        }
        
        public static string Icon {
            get {
                return ResourceManager.GetString("Icon", resourceCulture);
            }
        }
        
        public static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }
        
        public static string InstallWebVisionQuestion {
            get {
                return ResourceManager.GetString("InstallWebVisionQuestion", resourceCulture);
            }
        }
        
        public static string InvalidLogin {
            get {
                return ResourceManager.GetString("InvalidLogin", resourceCulture);
            }
        }
        
        public static string InvalidLoginCheckCode {
            get {
                return ResourceManager.GetString("InvalidLoginCheckCode", resourceCulture);
            }
        }
        
        public static string InvalidPwd {
            get {
                return ResourceManager.GetString("InvalidPwd", resourceCulture);
            }
        }
        
        public static string License {
            get {
                return ResourceManager.GetString("License", resourceCulture);
            }
        }
        
        public static string Lifetime {
            get {
                return ResourceManager.GetString("Lifetime", resourceCulture);
            }
        }
        
        public static string Link {
            get {
                return ResourceManager.GetString("Link", resourceCulture);
            }
        }
        
        public static string LOGIN_CheckCode_Label {
            get {
                return ResourceManager.GetString("LOGIN_CheckCode_Label", resourceCulture);
            }
        }
        
        public static string LOGIN_Pictogram {
            get {
                return ResourceManager.GetString("LOGIN_Pictogram", resourceCulture);
            }
        }
        
        public static string LOGIN_Pictogram_Label {
            get {
                return ResourceManager.GetString("LOGIN_Pictogram_Label", resourceCulture);
            }
        }
        
        public static string LOGIN_UserName_Label {
            get {
                return ResourceManager.GetString("LOGIN_UserName_Label", resourceCulture);
            }
        }
        
        public static string LoginNotAllowed {
            get {
                return ResourceManager.GetString("LoginNotAllowed", resourceCulture);
            }
        }
        
        public static string LoginPageTitle {
            get {
                return ResourceManager.GetString("LoginPageTitle", resourceCulture);
            }
        }
        
        public static string Logout_Thanks {
            get {
                return ResourceManager.GetString("Logout_Thanks", resourceCulture);
            }
        }
        
        public static string Logout_UserDisconnected {
            get {
                return ResourceManager.GetString("Logout_UserDisconnected", resourceCulture);
            }
        }
        
        public static string LongErrorMessage {
            get {
                return ResourceManager.GetString("LongErrorMessage", resourceCulture);
            }
        }
        
        public static string MENUS_Menus {
            get {
                return ResourceManager.GetString("MENUS_Menus", resourceCulture);
            }
        }
        
        public static string MENUS_Run {
            get {
                return ResourceManager.GetString("MENUS_Run", resourceCulture);
            }
        }
        
        public static string MENUS_Section_Title {
            get {
                return ResourceManager.GetString("MENUS_Section_Title", resourceCulture);
            }
        }
        
        public static string Modification {
            get {
                return ResourceManager.GetString("Modification", resourceCulture);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        public static string NewPwd {
            get {
                return ResourceManager.GetString("NewPwd", resourceCulture);
            }
        }
        
        public static string NewPwdsDontMatch {
            get {
                return ResourceManager.GetString("NewPwdsDontMatch", resourceCulture);
            }
        }
        
        public static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        public static string NotSupportedByBrowser {
            get {
                return ResourceManager.GetString("NotSupportedByBrowser", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string OldPwd {
            get {
                return ResourceManager.GetString("OldPwd", resourceCulture);
            }
        }
        
        public static string PageForbidden {
            get {
                return ResourceManager.GetString("PageForbidden", resourceCulture);
            }
        }
        
        public static string PARAMETERS_Authentication {
            get {
                return ResourceManager.GetString("PARAMETERS_Authentication", resourceCulture);
            }
        }
        
        public static string PARAMETERS_Connected_Users {
            get {
                return ResourceManager.GetString("PARAMETERS_Connected_Users", resourceCulture);
            }
        }
        
        public static string PARAMETERS_Favorites {
            get {
                return ResourceManager.GetString("PARAMETERS_Favorites", resourceCulture);
            }
        }
        
        public static string PARAMETERS_Section_Title {
            get {
                return ResourceManager.GetString("PARAMETERS_Section_Title", resourceCulture);
            }
        }
        
        public static string PARAMETERS_View {
            get {
                return ResourceManager.GetString("PARAMETERS_View", resourceCulture);
            }
        }
        
        public static string ParamMandatoryValue {
            get {
                return ResourceManager.GetString("ParamMandatoryValue", resourceCulture);
            }
        }
        
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        public static string Password_Label {
            get {
                return ResourceManager.GetString("Password_Label", resourceCulture);
            }
        }
        
        public static string PleaseWait {
            get {
                return ResourceManager.GetString("PleaseWait", resourceCulture);
            }
        }
        
        public static string Preview {
            get {
                return ResourceManager.GetString("Preview", resourceCulture);
            }
        }
        
        public static string Print {
            get {
                return ResourceManager.GetString("Print", resourceCulture);
            }
        }
        
        public static string Product {
            get {
                return ResourceManager.GetString("Product", resourceCulture);
            }
        }

        public static string PUBLISH_Flows {
            get {
                return ResourceManager.GetString("PUBLISH_Flows", resourceCulture);
            }
        }
        
        public static string PUBLISH_Section_Title {
            get {
                return ResourceManager.GetString("PUBLISH_Section_Title", resourceCulture);
            }
        }
        
        public static string PUPLISH_EditRSS {
            get {
                return ResourceManager.GetString("PUPLISH_EditRSS", resourceCulture);
            }
        }
        
        public static string Rename {
            get {
                return ResourceManager.GetString("Rename", resourceCulture);
            }
        }
        
        public static string ReportName {
            get {
                return ResourceManager.GetString("ReportName", resourceCulture);
            }
        }
        
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        public static string Schedule_Disabled {
            get {
                return ResourceManager.GetString("Schedule_Disabled", resourceCulture);
            }
        }
        
        public static string Schedule_Queued {
            get {
                return ResourceManager.GetString("Schedule_Queued", resourceCulture);
            }
        }
        
        public static string Schedule_Ready {
            get {
                return ResourceManager.GetString("Schedule_Ready", resourceCulture);
            }
        }
        
        public static string Schedule_Run_Error {
            get {
                return ResourceManager.GetString("Schedule_Run_Error", resourceCulture);
            }
        }
        
        public static string Schedule_Running {
            get {
                return ResourceManager.GetString("Schedule_Running", resourceCulture);
            }
        }
        
        public static string Schedule_Unknown {
            get {
                return ResourceManager.GetString("Schedule_Unknown", resourceCulture);
            }
        }
        
        public static string SchedulePageTitle {
            get {
                return ResourceManager.GetString("SchedulePageTitle", resourceCulture);
            }
        }
        
        public static string SchedulesNode {
            get {
                return ResourceManager.GetString("SchedulesNode", resourceCulture);
            }
        }
        
        public static string SelectWebQueryArea {
            get {
                return ResourceManager.GetString("SelectWebQueryArea", resourceCulture);
            }
        }
        
        public static string SessionTimeout {
            get {
                return ResourceManager.GetString("SessionTimeout", resourceCulture);
            }
        }
        
        public static string SetGroupsOrUsers {
            get {
                return ResourceManager.GetString("SetGroupsOrUsers", resourceCulture);
            }
        }
        
        public static string Severity {
            get {
                return ResourceManager.GetString("Severity", resourceCulture);
            }
        }
        
        public static string Sheet {
            get {
                return ResourceManager.GetString("Sheet", resourceCulture);
            }
        }
        
        public static string Size {
            get {
                return ResourceManager.GetString("Size", resourceCulture);
            }
        }
        
        public static string SSD_Dashboards_NotAllowed {
            get {
                return ResourceManager.GetString("SSD_Dashboards_NotAllowed", resourceCulture);
            }
        }
        
        public static string Start_NoMoreDisplay {
            get {
                return ResourceManager.GetString("Start_NoMoreDisplay", resourceCulture);
            }
        }
        
        public static string Status_Cancelled {
            get {
                return ResourceManager.GetString("Status_Cancelled", resourceCulture);
            }
        }
        
        public static string Status_Cancelling {
            get {
                return ResourceManager.GetString("Status_Cancelling", resourceCulture);
            }
        }
        
        public static string Status_Running {
            get {
                return ResourceManager.GetString("Status_Running", resourceCulture);
            }
        }
        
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
        
        public static string SupportContact {
            get {
                return ResourceManager.GetString("SupportContact", resourceCulture);
            }
        }
        
        public static string SupportInfo {
            get {
                return ResourceManager.GetString("SupportInfo", resourceCulture);
            }
        }
        
        public static string SupportMail {
            get {
                return ResourceManager.GetString("SupportMail", resourceCulture);
            }
        }
        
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
        
        public static string Target {
            get {
                return ResourceManager.GetString("Target", resourceCulture);
            }
        }
        
        public static string TaskPageTitle {
            get {
                return ResourceManager.GetString("TaskPageTitle", resourceCulture);
            }
        }

        public static string TasksNode {
            get {
                return ResourceManager.GetString("TasksNode", resourceCulture);
            }
        }
        
        public static string TasksPageTitle {
            get {
                return ResourceManager.GetString("TasksPageTitle", resourceCulture);
            }
        }
        
        public static string TermsConditions {
            get {
                return ResourceManager.GetString("TermsConditions", resourceCulture);
            }
        }
        
        public static string Text {
            get {
                return ResourceManager.GetString("Text", resourceCulture);
            }
        }
        
        public static string Thumbnail {
            get {
                return ResourceManager.GetString("Thumbnail", resourceCulture);
            }
        }
        
        public static string TimeErrorMessage {
            get {
                return ResourceManager.GetString("TimeErrorMessage", resourceCulture);
            }
        }
        
        public static string TimestampErrorMessage {
            get {
                return ResourceManager.GetString("TimestampErrorMessage", resourceCulture);
            }
        }
        
        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        public static string UnknownIP {
            get {
                return ResourceManager.GetString("UnknownIP", resourceCulture);
            }
        }
        
        public static string Uploading {
            get {
                return ResourceManager.GetString("Uploading", resourceCulture);
            }
        }
        
        public static string UploadNotAllowed {
            get {
                return ResourceManager.GetString("UploadNotAllowed", resourceCulture);
            }
        }
        
        public static string URL {
            get {
                return ResourceManager.GetString("URL", resourceCulture);
            }
        }
        
        public static string User {
            get {
                return ResourceManager.GetString("User", resourceCulture);
            }
        }
        
        public static string UserID {
            get {
                return ResourceManager.GetString("UserID", resourceCulture);
            }
        }
        
        public static string UserInformations {
            get {
                return ResourceManager.GetString("UserInformations", resourceCulture);
            }
        }
        
        public static string Users {
            get {
                return ResourceManager.GetString("Users", resourceCulture);
            }
        }
        
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        public static string WarningUnsaved {
            get {
                return ResourceManager.GetString("WarningUnsaved", resourceCulture);
            }
        }
        
        public static string WebPortal {
            get {
                return ResourceManager.GetString("WebPortal", resourceCulture);
            }
        }
        
        public static string WebQueryTooLong {
            get {
                return ResourceManager.GetString("WebQueryTooLong", resourceCulture);
            }
        }
        
        public static string WFV_LoadError {
            get {
                return ResourceManager.GetString("WFV_LoadError", resourceCulture);
            }
        }
        
        public static string Zone {
            get {
                return ResourceManager.GetString("Zone", resourceCulture);
            }
        }
        
        public static string Zones {
            get {
                return ResourceManager.GetString("Zones", resourceCulture);
            }
        }
    }
}
