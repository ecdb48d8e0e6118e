namespace Resources {
    /// <summary>
    ///   Une classe de ressource fortement typée destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("Microsoft.VisualStudio.Web.Application.StronglyTypedResourceProxyBuilder", "11.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Retourne l'instance de ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.Resources", global::System.Reflection.Assembly.Load("App_GlobalResources"));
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
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string Abort {
            get {
                return ResourceManager.GetString("Abort", resourceCulture);
            }
        }
        
        internal static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }
        
        internal static string AdminPageTitle {
            get {
                return ResourceManager.GetString("AdminPageTitle", resourceCulture);
            }
        }
        
        internal static string BackHome {
            get {
                return ResourceManager.GetString("BackHome", resourceCulture);
            }
        }
        
        internal static string BackToItemList {
            get {
                return ResourceManager.GetString("BackToItemList", resourceCulture);
            }
        }
        
        internal static string BadD7CookieID {
            get {
                return ResourceManager.GetString("BadD7CookieID", resourceCulture);
            }
        }
        
        internal static string BadURLParams {
            get {
                return ResourceManager.GetString("BadURLParams", resourceCulture);
            }
        }
        
        internal static string BigQuery_AuthCode {
            get {
                return ResourceManager.GetString("BigQuery_AuthCode", resourceCulture);
            }
        }
        
        internal static string BigQuery_AuthCodeRequired {
            get {
                return ResourceManager.GetString("BigQuery_AuthCodeRequired", resourceCulture);
            }
        }
        
        internal static string BigQuery_ClickGenerateLink {
            get {
                return ResourceManager.GetString("BigQuery_ClickGenerateLink", resourceCulture);
            }
        }
        
        internal static string BigQuery_CloudConsole {
            get {
                return ResourceManager.GetString("BigQuery_CloudConsole", resourceCulture);
            }
        }
        
        internal static string BigQuery_Generate {
            get {
                return ResourceManager.GetString("BigQuery_Generate", resourceCulture);
            }
        }
        
        internal static string BigQuery_GetProjects {
            get {
                return ResourceManager.GetString("BigQuery_GetProjects", resourceCulture);
            }
        }
        
        internal static string BigQuery_NoProjectFound {
            get {
                return ResourceManager.GetString("BigQuery_NoProjectFound", resourceCulture);
            }
        }
        
        internal static string BigQuery_ProjectID {
            get {
                return ResourceManager.GetString("BigQuery_ProjectID", resourceCulture);
            }
        }
        
        internal static string Calculate {
            get {
                return ResourceManager.GetString("Calculate", resourceCulture);
            }
        }
        
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        internal static string CannotContainsExec0 {
            get {
                return ResourceManager.GetString("CannotContainsExec0", resourceCulture);
            }
        }
        
        internal static string CannotExport {
            get {
                return ResourceManager.GetString("CannotExport", resourceCulture);
            }
        }
        
        internal static string Cell {
            get {
                return ResourceManager.GetString("Cell", resourceCulture);
            }
        }
        
        internal static string ConfirmCopyVBSToClipboard {
            get {
                return ResourceManager.GetString("ConfirmCopyVBSToClipboard", resourceCulture);
            }
        }
        
        internal static string ConfirmDeleteItem {
            get {
                return ResourceManager.GetString("ConfirmDeleteItem", resourceCulture);
            }
        }
        
        internal static string ConfirmNewPwd {
            get {
                return ResourceManager.GetString("ConfirmNewPwd", resourceCulture);
            }
        }
        
        internal static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        internal static string CopyAtomFeedIntoClipboard {
            get {
                return ResourceManager.GetString("CopyAtomFeedIntoClipboard", resourceCulture);
            }
        }
        
        internal static string CopyGDataTableIntoClipboard {
            get {
                return ResourceManager.GetString("CopyGDataTableIntoClipboard", resourceCulture);
            }
        }
        
        internal static string CopyQlikViewIntoClipboard {
            get {
                return ResourceManager.GetString("CopyQlikViewIntoClipboard", resourceCulture);
            }
        }
        
        internal static string Copyright {
            get {
                return ResourceManager.GetString("Copyright", resourceCulture);
            }
        }
        
        internal static string CopyURLIntoClipboard {
            get {
                return ResourceManager.GetString("CopyURLIntoClipboard", resourceCulture);
            }
        }
        
        internal static string CopyWebQueryIntoClipboard {
            get {
                return ResourceManager.GetString("CopyWebQueryIntoClipboard", resourceCulture);
            }
        }
        
        internal static string CopyXMLQuery {
            get {
                return ResourceManager.GetString("CopyXMLQuery", resourceCulture);
            }
        }
        
        internal static string CREATE_Dashboard {
            get {
                return ResourceManager.GetString("CREATE_Dashboard", resourceCulture);
            }
        }
        
        internal static string CREATE_PivotTable {
            get {
                return ResourceManager.GetString("CREATE_PivotTable", resourceCulture);
            }
        }
        
        internal static string CREATE_Section_Title {
            get {
                return ResourceManager.GetString("CREATE_Section_Title", resourceCulture);
            }
        }
        
        internal static string Creation {
            get {
                return ResourceManager.GetString("Creation", resourceCulture);
            }
        }
        
        internal static string CubeName {
            get {
                return ResourceManager.GetString("CubeName", resourceCulture);
            }
        }
        
        internal static string CurrentUser_Logout {
            get {
                return ResourceManager.GetString("CurrentUser_Logout", resourceCulture);
            }
        }
        
        internal static string DataSource {
            get {
                return ResourceManager.GetString("DataSource", resourceCulture);
            }
        }
        
        internal static string DataSourceLogin_Add {
            get {
                return ResourceManager.GetString("DataSourceLogin_Add", resourceCulture);
            }
        }
        
        internal static string DataSourceLogin_NoData {
            get {
                return ResourceManager.GetString("DataSourceLogin_NoData", resourceCulture);
            }
        }
        
        internal static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        
        internal static string DateErrorMessage {
            get {
                return ResourceManager.GetString("DateErrorMessage", resourceCulture);
            }
        }
        
        internal static string DefaultPageTitle {
            get {
                return ResourceManager.GetString("DefaultPageTitle", resourceCulture);
            }
        }
        
        internal static string DefaultSheetName {
            get {
                return ResourceManager.GetString("DefaultSheetName", resourceCulture);
            }
        }
        
        internal static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        internal static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        internal static string DirDest {
            get {
                return ResourceManager.GetString("DirDest", resourceCulture);
            }
        }
        
        internal static string DoNotDelete {
            get {
                return ResourceManager.GetString("DoNotDelete", resourceCulture);
            }
        }
        
        internal static string DoubleErrorMessage {
            get {
                return ResourceManager.GetString("DoubleErrorMessage", resourceCulture);
            }
        }
        
        internal static string DS_EmptyLoginNotAllowed {
            get {
                return ResourceManager.GetString("DS_EmptyLoginNotAllowed", resourceCulture);
            }
        }
        
        internal static string EditHighlightsPageTitle {
            get {
                return ResourceManager.GetString("EditHighlightsPageTitle", resourceCulture);
            }
        }
        
        internal static string EditInfosPageTitle {
            get {
                return ResourceManager.GetString("EditInfosPageTitle", resourceCulture);
            }
        }
        
        internal static string EditRSSPageTitle {
            get {
                return ResourceManager.GetString("EditRSSPageTitle", resourceCulture);
            }
        }
        
        internal static string EditTask {
            get {
                return ResourceManager.GetString("EditTask", resourceCulture);
            }
        }
        
        internal static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        internal static string ErrorLoadValues {
            get {
                return ResourceManager.GetString("ErrorLoadValues", resourceCulture);
            }
        }
        
        internal static string ErrorPageTitle {
            get {
                return ResourceManager.GetString("ErrorPageTitle", resourceCulture);
            }
        }
        
        internal static string Error_BackToHome {
            get {
                return ResourceManager.GetString("Error_BackToHome", resourceCulture);
            }
        }
        
        internal static string Error_Details {
            get {
                return ResourceManager.GetString("Error_Details", resourceCulture);
            }
        }
        
        internal static string Error_Menu_Loading {
            get {
                return ResourceManager.GetString("Error_Menu_Loading", resourceCulture);
            }
        }
        
        internal static string Error_Message {
            get {
                return ResourceManager.GetString("Error_Message", resourceCulture);
            }
        }
        
        internal static string Error_NoSharedFolder {
            get {
                return ResourceManager.GetString("Error_NoSharedFolder", resourceCulture);
            }
        }
        
        internal static string Error_Source {
            get {
                return ResourceManager.GetString("Error_Source", resourceCulture);
            }
        }
        
        internal static string Error_Stack {
            get {
                return ResourceManager.GetString("Error_Stack", resourceCulture);
            }
        }
        
        internal static string Error_Warning {
            get {
                return ResourceManager.GetString("Error_Warning", resourceCulture);
            }
        }
        
        internal static string Everybody {
            get {
                return ResourceManager.GetString("Everybody", resourceCulture);
            }
        }
        
        internal static string ExportAborted {
            get {
                return ResourceManager.GetString("ExportAborted", resourceCulture);
            }
        }
        
        internal static string ExportTimeout {
            get {
                return ResourceManager.GetString("ExportTimeout", resourceCulture);
            }
        }
        
        internal static string FileDest {
            get {
                return ResourceManager.GetString("FileDest", resourceCulture);
            }
        }
        
        internal static string Filename {
            get {
                return ResourceManager.GetString("Filename", resourceCulture);
            }
        }
        
        internal static string Finish {
            get {
                return ResourceManager.GetString("Finish", resourceCulture);
            }
        }
        
        internal static string Folder {
            get {
                return ResourceManager.GetString("Folder", resourceCulture);
            }
        }
        
        internal static string GChartsPageTile {
            get {
                return ResourceManager.GetString("GChartsPageTile", resourceCulture);
            }
        }
        
        internal static string GLOBAL_HomePage {
            get {
                return ResourceManager.GetString("GLOBAL_HomePage", resourceCulture);
            }
        }
        
        internal static string HomePageCategory {
            get {
                return ResourceManager.GetString("HomePageCategory", resourceCulture);
            }
        }
        
        internal static string HomePageDefaultDesc {
            get {
                return ResourceManager.GetString("HomePageDefaultDesc", resourceCulture);
            }
        }
        
        internal static string HomePageDefaultTitle {
            get {
                return ResourceManager.GetString("HomePageDefaultTitle", resourceCulture);
            }
        }
        
        internal static string Icon {
            get {
                return ResourceManager.GetString("Icon", resourceCulture);
            }
        }
        
        internal static string Information {
            get {
                return ResourceManager.GetString("Information", resourceCulture);
            }
        }
        
        internal static string InstallWebVisionQuestion {
            get {
                return ResourceManager.GetString("InstallWebVisionQuestion", resourceCulture);
            }
        }
        
        internal static string InvalidLogin {
            get {
                return ResourceManager.GetString("InvalidLogin", resourceCulture);
            }
        }
        
        internal static string InvalidLoginCheckCode {
            get {
                return ResourceManager.GetString("InvalidLoginCheckCode", resourceCulture);
            }
        }
        
        internal static string InvalidPwd {
            get {
                return ResourceManager.GetString("InvalidPwd", resourceCulture);
            }
        }
        
        internal static string License {
            get {
                return ResourceManager.GetString("License", resourceCulture);
            }
        }
        
        internal static string Lifetime {
            get {
                return ResourceManager.GetString("Lifetime", resourceCulture);
            }
        }
        
        internal static string LoginNotAllowed {
            get {
                return ResourceManager.GetString("LoginNotAllowed", resourceCulture);
            }
        }
        
        internal static string LoginPageTitle {
            get {
                return ResourceManager.GetString("LoginPageTitle", resourceCulture);
            }
        }
        
        internal static string LOGIN_CheckCode_Label {
            get {
                return ResourceManager.GetString("LOGIN_CheckCode_Label", resourceCulture);
            }
        }
        
        internal static string LOGIN_Pictogram {
            get {
                return ResourceManager.GetString("LOGIN_Pictogram", resourceCulture);
            }
        }
        
        internal static string LOGIN_Pictogram_Label {
            get {
                return ResourceManager.GetString("LOGIN_Pictogram_Label", resourceCulture);
            }
        }
        
        internal static string LOGIN_UserName_Label {
            get {
                return ResourceManager.GetString("LOGIN_UserName_Label", resourceCulture);
            }
        }
        
        internal static string Logout_Thanks {
            get {
                return ResourceManager.GetString("Logout_Thanks", resourceCulture);
            }
        }
        
        internal static string Logout_UserDisconnected {
            get {
                return ResourceManager.GetString("Logout_UserDisconnected", resourceCulture);
            }
        }
        
        internal static string LongErrorMessage {
            get {
                return ResourceManager.GetString("LongErrorMessage", resourceCulture);
            }
        }
        
        internal static string MENUS_Menus {
            get {
                return ResourceManager.GetString("MENUS_Menus", resourceCulture);
            }
        }
        
        internal static string MENUS_Run {
            get {
                return ResourceManager.GetString("MENUS_Run", resourceCulture);
            }
        }
        
        internal static string MENUS_Section_Title {
            get {
                return ResourceManager.GetString("MENUS_Section_Title", resourceCulture);
            }
        }
        
        internal static string Modification {
            get {
                return ResourceManager.GetString("Modification", resourceCulture);
            }
        }
        
        internal static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        internal static string NewPwd {
            get {
                return ResourceManager.GetString("NewPwd", resourceCulture);
            }
        }
        
        internal static string NewPwdsDontMatch {
            get {
                return ResourceManager.GetString("NewPwdsDontMatch", resourceCulture);
            }
        }
        
        internal static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        
        internal static string NotSupportedByBrowser {
            get {
                return ResourceManager.GetString("NotSupportedByBrowser", resourceCulture);
            }
        }
        
        internal static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        internal static string OldPwd {
            get {
                return ResourceManager.GetString("OldPwd", resourceCulture);
            }
        }
        
        internal static string PageForbidden {
            get {
                return ResourceManager.GetString("PageForbidden", resourceCulture);
            }
        }
        
        internal static string PARAMETERS_Authentication {
            get {
                return ResourceManager.GetString("PARAMETERS_Authentication", resourceCulture);
            }
        }
        
        internal static string PARAMETERS_Connected_Users {
            get {
                return ResourceManager.GetString("PARAMETERS_Connected_Users", resourceCulture);
            }
        }
        
        internal static string PARAMETERS_Favorites {
            get {
                return ResourceManager.GetString("PARAMETERS_Favorites", resourceCulture);
            }
        }
        
        internal static string PARAMETERS_Section_Title {
            get {
                return ResourceManager.GetString("PARAMETERS_Section_Title", resourceCulture);
            }
        }
        
        internal static string PARAMETERS_View {
            get {
                return ResourceManager.GetString("PARAMETERS_View", resourceCulture);
            }
        }
        
        internal static string ParamMandatoryValue {
            get {
                return ResourceManager.GetString("ParamMandatoryValue", resourceCulture);
            }
        }
        
        internal static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        internal static string Password_Label {
            get {
                return ResourceManager.GetString("Password_Label", resourceCulture);
            }
        }
        
        internal static string PleaseWait {
            get {
                return ResourceManager.GetString("PleaseWait", resourceCulture);
            }
        }
        
        internal static string Preview {
            get {
                return ResourceManager.GetString("Preview", resourceCulture);
            }
        }
        
        internal static string Print {
            get {
                return ResourceManager.GetString("Print", resourceCulture);
            }
        }
        
        internal static string Product {
            get {
                return ResourceManager.GetString("Product", resourceCulture);
            }
        }
        
        internal static string PUBLISH_Flows {
            get {
                return ResourceManager.GetString("PUBLISH_Flows", resourceCulture);
            }
        }
        
        internal static string PUBLISH_Section_Title {
            get {
                return ResourceManager.GetString("PUBLISH_Section_Title", resourceCulture);
            }
        }
        
        internal static string PUPLISH_EditRSS {
            get {
                return ResourceManager.GetString("PUPLISH_EditRSS", resourceCulture);
            }
        }
        
        internal static string Rename {
            get {
                return ResourceManager.GetString("Rename", resourceCulture);
            }
        }
        
        internal static string ReportName {
            get {
                return ResourceManager.GetString("ReportName", resourceCulture);
            }
        }
        
        internal static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        internal static string SchedulePageTitle {
            get {
                return ResourceManager.GetString("SchedulePageTitle", resourceCulture);
            }
        }
        
        internal static string SchedulesNode {
            get {
                return ResourceManager.GetString("SchedulesNode", resourceCulture);
            }
        }
        
        internal static string Schedule_Disabled {
            get {
                return ResourceManager.GetString("Schedule_Disabled", resourceCulture);
            }
        }
        
        internal static string Schedule_Queued {
            get {
                return ResourceManager.GetString("Schedule_Queued", resourceCulture);
            }
        }
        
        internal static string Schedule_Ready {
            get {
                return ResourceManager.GetString("Schedule_Ready", resourceCulture);
            }
        }
        
        internal static string Schedule_Running {
            get {
                return ResourceManager.GetString("Schedule_Running", resourceCulture);
            }
        }
        
        internal static string Schedule_Run_Error {
            get {
                return ResourceManager.GetString("Schedule_Run_Error", resourceCulture);
            }
        }
        
        internal static string Schedule_Unknown {
            get {
                return ResourceManager.GetString("Schedule_Unknown", resourceCulture);
            }
        }
        
        internal static string SelectWebQueryArea {
            get {
                return ResourceManager.GetString("SelectWebQueryArea", resourceCulture);
            }
        }
        
        internal static string SessionTimeout {
            get {
                return ResourceManager.GetString("SessionTimeout", resourceCulture);
            }
        }
        
        internal static string SetGroupsOrUsers {
            get {
                return ResourceManager.GetString("SetGroupsOrUsers", resourceCulture);
            }
        }
        
        internal static string Severity {
            get {
                return ResourceManager.GetString("Severity", resourceCulture);
            }
        }
        
        internal static string Sheet {
            get {
                return ResourceManager.GetString("Sheet", resourceCulture);
            }
        }
        
        internal static string Size {
            get {
                return ResourceManager.GetString("Size", resourceCulture);
            }
        }
        
        internal static string SSD_Dashboards_NotAllowed {
            get {
                return ResourceManager.GetString("SSD_Dashboards_NotAllowed", resourceCulture);
            }
        }
        
        internal static string Start_NoMoreDisplay {
            get {
                return ResourceManager.GetString("Start_NoMoreDisplay", resourceCulture);
            }
        }
        
        internal static string Status_Cancelled {
            get {
                return ResourceManager.GetString("Status_Cancelled", resourceCulture);
            }
        }
        
        internal static string Status_Cancelling {
            get {
                return ResourceManager.GetString("Status_Cancelling", resourceCulture);
            }
        }
        
        internal static string Status_Running {
            get {
                return ResourceManager.GetString("Status_Running", resourceCulture);
            }
        }
        
        internal static string Support {
            get {
                return ResourceManager.GetString("Support", resourceCulture);
            }
        }
        
        internal static string SupportAddress {
            get {
                return ResourceManager.GetString("SupportAddress", resourceCulture);
            }
        }
        
        internal static string SupportCompany {
            get {
                return ResourceManager.GetString("SupportCompany", resourceCulture);
            }
        }
        
        internal static string SupportContact {
            get {
                return ResourceManager.GetString("SupportContact", resourceCulture);
            }
        }
        
        internal static string SupportInfo {
            get {
                return ResourceManager.GetString("SupportInfo", resourceCulture);
            }
        }
        
        internal static string SupportMail {
            get {
                return ResourceManager.GetString("SupportMail", resourceCulture);
            }
        }
        
        internal static string SupportPhone {
            get {
                return ResourceManager.GetString("SupportPhone", resourceCulture);
            }
        }
        
        internal static string SupportWebSite {
            get {
                return ResourceManager.GetString("SupportWebSite", resourceCulture);
            }
        }
        
        internal static string Target {
            get {
                return ResourceManager.GetString("Target", resourceCulture);
            }
        }
        
        internal static string TaskPageTitle {
            get {
                return ResourceManager.GetString("TaskPageTitle", resourceCulture);
            }
        }
        
        internal static string TasksNode {
            get {
                return ResourceManager.GetString("TasksNode", resourceCulture);
            }
        }
        
        internal static string TasksPageTitle {
            get {
                return ResourceManager.GetString("TasksPageTitle", resourceCulture);
            }
        }
        
        internal static string TermsConditions {
            get {
                return ResourceManager.GetString("TermsConditions", resourceCulture);
            }
        }
        
        internal static string Text {
            get {
                return ResourceManager.GetString("Text", resourceCulture);
            }
        }
        
        internal static string Thumbnail {
            get {
                return ResourceManager.GetString("Thumbnail", resourceCulture);
            }
        }
        
        internal static string TimeErrorMessage {
            get {
                return ResourceManager.GetString("TimeErrorMessage", resourceCulture);
            }
        }
        
        internal static string TimestampErrorMessage {
            get {
                return ResourceManager.GetString("TimestampErrorMessage", resourceCulture);
            }
        }
        
        internal static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        internal static string UnknownIP {
            get {
                return ResourceManager.GetString("UnknownIP", resourceCulture);
            }
        }
        
        internal static string Uploading {
            get {
                return ResourceManager.GetString("Uploading", resourceCulture);
            }
        }
        
        internal static string UploadNotAllowed {
            get {
                return ResourceManager.GetString("UploadNotAllowed", resourceCulture);
            }
        }
        
        internal static string URL {
            get {
                return ResourceManager.GetString("URL", resourceCulture);
            }
        }
        
        internal static string User {
            get {
                return ResourceManager.GetString("User", resourceCulture);
            }
        }
        
        internal static string UserID {
            get {
                return ResourceManager.GetString("UserID", resourceCulture);
            }
        }
        
        internal static string UserInformations {
            get {
                return ResourceManager.GetString("UserInformations", resourceCulture);
            }
        }
        
        internal static string Users {
            get {
                return ResourceManager.GetString("Users", resourceCulture);
            }
        }
        
        internal static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        internal static string WarningUnsaved {
            get {
                return ResourceManager.GetString("WarningUnsaved", resourceCulture);
            }
        }
        
        internal static string WebPortal {
            get {
                return ResourceManager.GetString("WebPortal", resourceCulture);
            }
        }
        
        internal static string WebQueryTooLong {
            get {
                return ResourceManager.GetString("WebQueryTooLong", resourceCulture);
            }
        }
        
        internal static string WFV_LoadError {
            get {
                return ResourceManager.GetString("WFV_LoadError", resourceCulture);
            }
        }
        
        internal static string Zone {
            get {
                return ResourceManager.GetString("Zone", resourceCulture);
            }
        }
        
        internal static string Zones {
            get {
                return ResourceManager.GetString("Zones", resourceCulture);
            }
        }
    }
}
