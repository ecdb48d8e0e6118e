namespace Resources {
    using System;
    

    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Secure {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Secure() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.Secure", typeof(Secure).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string _P_Change_Password {
            get {
                return ResourceManager.GetString("_P_Change_Password", resourceCulture);
            }
        }
        
        public static string _P_Dashboard_Create {
            get {
                return ResourceManager.GetString("_P_Dashboard_Create", resourceCulture);
            }
        }
        
        public static string _P_Flow_Manage {
            get {
                return ResourceManager.GetString("_P_Flow_Manage", resourceCulture);
            }
        }
        
        public static string _P_Folder_Delete {
            get {
                return ResourceManager.GetString("_P_Folder_Delete", resourceCulture);
            }
        }
        
        public static string _P_Folder_Write {
            get {
                return ResourceManager.GetString("_P_Folder_Write", resourceCulture);
            }
        }
        
        public static string _P_Group_Folder_Delete {
            get {
                return ResourceManager.GetString("_P_Group_Folder_Delete", resourceCulture);
            }
        }
        
        public static string _P_Group_Folder_Write {
            get {
                return ResourceManager.GetString("_P_Group_Folder_Write", resourceCulture);
            }
        }
        
        public static string _P_Pivot_Create {
            get {
                return ResourceManager.GetString("_P_Pivot_Create", resourceCulture);
            }
        }
        
        public static string _P_Schedule_Execute {
            get {
                return ResourceManager.GetString("_P_Schedule_Execute", resourceCulture);
            }
        }
        
        public static string _P_Schedule_Manage {
            get {
                return ResourceManager.GetString("_P_Schedule_Manage", resourceCulture);
            }
        }
        
        public static string _P_Task_Manage {
            get {
                return ResourceManager.GetString("_P_Task_Manage", resourceCulture);
            }
        }
        
        public static string _P_User_Folder_Delete {
            get {
                return ResourceManager.GetString("_P_User_Folder_Delete", resourceCulture);
            }
        }
        
        public static string _P_User_Folder_Write {
            get {
                return ResourceManager.GetString("_P_User_Folder_Write", resourceCulture);
            }
        }
        
        public static string _P_User_Manage {
            get {
                return ResourceManager.GetString("_P_User_Manage", resourceCulture);
            }
        }
        
        public static string Action {
            get {
                return ResourceManager.GetString("Action", resourceCulture);
            }
        }
        
        public static string ADAttributeName {
            get {
                return ResourceManager.GetString("ADAttributeName", resourceCulture);
            }
        }
        
        public static string Add {
            get {
                return ResourceManager.GetString("Add", resourceCulture);
            }
        }
        
        public static string AddDataSource {
            get {
                return ResourceManager.GetString("AddDataSource", resourceCulture);
            }
        }
        
        public static string AddGroupDatasource {
            get {
                return ResourceManager.GetString("AddGroupDatasource", resourceCulture);
            }
        }
        
        public static string AddGroupMenu {
            get {
                return ResourceManager.GetString("AddGroupMenu", resourceCulture);
            }
        }
        
        public static string AddMenus {
            get {
                return ResourceManager.GetString("AddMenus", resourceCulture);
            }
        }
        
        public static string AddPropDateTimeValue {
            get {
                return ResourceManager.GetString("AddPropDateTimeValue", resourceCulture);
            }
        }
        
        public static string AddPropDateValue {
            get {
                return ResourceManager.GetString("AddPropDateValue", resourceCulture);
            }
        }
        
        public static string AddPropTimeValue {
            get {
                return ResourceManager.GetString("AddPropTimeValue", resourceCulture);
            }
        }
        
        public static string AddPropValue {
            get {
                return ResourceManager.GetString("AddPropValue", resourceCulture);
            }
        }
        
        public static string AddUser {
            get {
                return ResourceManager.GetString("AddUser", resourceCulture);
            }
        }
        
        public static string AddUserGroup {
            get {
                return ResourceManager.GetString("AddUserGroup", resourceCulture);
            }
        }
        
        public static string AddUserGroups {
            get {
                return ResourceManager.GetString("AddUserGroups", resourceCulture);
            }
        }
        
        public static string AddUserLogin {
            get {
                return ResourceManager.GetString("AddUserLogin", resourceCulture);
            }
        }
        
        public static string AddUsers {
            get {
                return ResourceManager.GetString("AddUsers", resourceCulture);
            }
        }
        
        public static string ADGroupAttribute {
            get {
                return ResourceManager.GetString("ADGroupAttribute", resourceCulture);
            }
        }
        
        public static string ADUserAttribute {
            get {
                return ResourceManager.GetString("ADUserAttribute", resourceCulture);
            }
        }
        
        public static string Advanced {
            get {
                return ResourceManager.GetString("Advanced", resourceCulture);
            }
        }
        
        public static string AdvancedDetailedRes {
            get {
                return ResourceManager.GetString("AdvancedDetailedRes", resourceCulture);
            }
        }
        
        public static string All {
            get {
                return ResourceManager.GetString("All", resourceCulture);
            }
        }
        
        public static string Allow {
            get {
                return ResourceManager.GetString("Allow", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string ConfirmDeleteGroup {
            get {
                return ResourceManager.GetString("ConfirmDeleteGroup", resourceCulture);
            }
        }
        
        public static string ConfirmDeleteMenu {
            get {
                return ResourceManager.GetString("ConfirmDeleteMenu", resourceCulture);
            }
        }
        
        public static string ConfirmDeleteProp {
            get {
                return ResourceManager.GetString("ConfirmDeleteProp", resourceCulture);
            }
        }
        
        public static string ConfirmDeleteUser {
            get {
                return ResourceManager.GetString("ConfirmDeleteUser", resourceCulture);
            }
        }
        
        public static string CopyOf {
            get {
                return ResourceManager.GetString("CopyOf", resourceCulture);
            }
        }
        
        public static string DataSourceName {
            get {
                return ResourceManager.GetString("DataSourceName", resourceCulture);
            }
        }
        
        public static string DataSourceNameT {
            get {
                return ResourceManager.GetString("DataSourceNameT", resourceCulture);
            }
        }
        
        public static string DataSources {
            get {
                return ResourceManager.GetString("DataSources", resourceCulture);
            }
        }
        
        public static string DatasourcesAccess {
            get {
                return ResourceManager.GetString("DatasourcesAccess", resourceCulture);
            }
        }
        
        public static string Delete {
            get {
                return ResourceManager.GetString("Delete", resourceCulture);
            }
        }
        
        public static string Deny {
            get {
                return ResourceManager.GetString("Deny", resourceCulture);
            }
        }
        
        public static string Description {
            get {
                return ResourceManager.GetString("Description", resourceCulture);
            }
        }
        
        public static string DSAllItems {
            get {
                return ResourceManager.GetString("DSAllItems", resourceCulture);
            }
        }
        
        public static string EditGroupDatasource {
            get {
                return ResourceManager.GetString("EditGroupDatasource", resourceCulture);
            }
        }
        
        public static string EditPropValue {
            get {
                return ResourceManager.GetString("EditPropValue", resourceCulture);
            }
        }
        
        public static string EditPropValues {
            get {
                return ResourceManager.GetString("EditPropValues", resourceCulture);
            }
        }
        
        public static string EditRightResources {
            get {
                return ResourceManager.GetString("EditRightResources", resourceCulture);
            }
        }
        
        public static string ErrZalviRoDalServiceNotStarted {
            get {
                return ResourceManager.GetString("ErrZalviRoDalServiceNotStarted", resourceCulture);
            }
        }
        
        public static string ErrDBSecureAccessdenied {
            get {
                return ResourceManager.GetString("ErrDBSecureAccessdenied", resourceCulture);
            }
        }
        
        public static string ErrDBSecureDisconnect {
            get {
                return ResourceManager.GetString("ErrDBSecureDisconnect", resourceCulture);
            }
        }
        
        public static string ErrDBSecureLocked {
            get {
                return ResourceManager.GetString("ErrDBSecureLocked", resourceCulture);
            }
        }
        
        public static string ErrEmptyGroupName {
            get {
                return ResourceManager.GetString("ErrEmptyGroupName", resourceCulture);
            }
        }
        
        public static string ErrEmptyUserName {
            get {
                return ResourceManager.GetString("ErrEmptyUserName", resourceCulture);
            }
        }
        
        public static string ErrGroupExists {
            get {
                return ResourceManager.GetString("ErrGroupExists", resourceCulture);
            }
        }
        
        public static string ErrMenuExists {
            get {
                return ResourceManager.GetString("ErrMenuExists", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string ErrPropExists {
            get {
                return ResourceManager.GetString("ErrPropExists", resourceCulture);
            }
        }
        
        public static string ErrPropValue {
            get {
                return ResourceManager.GetString("ErrPropValue", resourceCulture);
            }
        }
        
        public static string ErrSelectDataSource {
            get {
                return ResourceManager.GetString("ErrSelectDataSource", resourceCulture);
            }
        }
        
        public static string ErrUserExists {
            get {
                return ResourceManager.GetString("ErrUserExists", resourceCulture);
            }
        }
        
        public static string Filename {
            get {
                return ResourceManager.GetString("Filename", resourceCulture);
            }
        }
        
        public static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }
        
        public static string Group {
            get {
                return ResourceManager.GetString("Group", resourceCulture);
            }
        }
        
        public static string GroupActive {
            get {
                return ResourceManager.GetString("GroupActive", resourceCulture);
            }
        }
        
        public static string GroupAdmin {
            get {
                return ResourceManager.GetString("GroupAdmin", resourceCulture);
            }
        }
        
        public static string GroupClone {
            get {
                return ResourceManager.GetString("GroupClone", resourceCulture);
            }
        }
        
        public static string GroupEdit {
            get {
                return ResourceManager.GetString("GroupEdit", resourceCulture);
            }
        }
        
        public static string GroupEditorTitle {
            get {
                return ResourceManager.GetString("GroupEditorTitle", resourceCulture);
            }
        }
        
        public static string GroupInactive {
            get {
                return ResourceManager.GetString("GroupInactive", resourceCulture);
            }
        }
        
        public static string GroupName {
            get {
                return ResourceManager.GetString("GroupName", resourceCulture);
            }
        }
        
        public static string GroupRemove {
            get {
                return ResourceManager.GetString("GroupRemove", resourceCulture);
            }
        }
        
        public static string Groups {
            get {
                return ResourceManager.GetString("Groups", resourceCulture);
            }
        }
        
        public static string GroupsValues {
            get {
                return ResourceManager.GetString("GroupsValues", resourceCulture);
            }
        }
        
        public static string Logon {
            get {
                return ResourceManager.GetString("Logon", resourceCulture);
            }
        }
        
        public static string MemberOf {
            get {
                return ResourceManager.GetString("MemberOf", resourceCulture);
            }
        }
        
        public static string MenuClone {
            get {
                return ResourceManager.GetString("MenuClone", resourceCulture);
            }
        }
        
        public static string MenuEdit {
            get {
                return ResourceManager.GetString("MenuEdit", resourceCulture);
            }
        }
        
        public static string MenuEditorTitle {
            get {
                return ResourceManager.GetString("MenuEditorTitle", resourceCulture);
            }
        }
        
        public static string MenuName {
            get {
                return ResourceManager.GetString("MenuName", resourceCulture);
            }
        }
        
        public static string MenuPath {
            get {
                return ResourceManager.GetString("MenuPath", resourceCulture);
            }
        }
        
        public static string MenuRemove {
            get {
                return ResourceManager.GetString("MenuRemove", resourceCulture);
            }
        }
        
        public static string Menus {
            get {
                return ResourceManager.GetString("Menus", resourceCulture);
            }
        }
        
        public static string MenusAccess {
            get {
                return ResourceManager.GetString("MenusAccess", resourceCulture);
            }
        }
        
        public static string New {
            get {
                return ResourceManager.GetString("New", resourceCulture);
            }
        }
        
        public static string NewGroup {
            get {
                return ResourceManager.GetString("NewGroup", resourceCulture);
            }
        }
        
        public static string NewMenu {
            get {
                return ResourceManager.GetString("NewMenu", resourceCulture);
            }
        }
        
        public static string NewProperty {
            get {
                return ResourceManager.GetString("NewProperty", resourceCulture);
            }
        }
        
        public static string NewUser {
            get {
                return ResourceManager.GetString("NewUser", resourceCulture);
            }
        }
        
        public static string NewUserLogin {
            get {
                return ResourceManager.GetString("NewUserLogin", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string Password {
            get {
                return ResourceManager.GetString("Password", resourceCulture);
            }
        }
        
        public static string PasswordConfirm {
            get {
                return ResourceManager.GetString("PasswordConfirm", resourceCulture);
            }
        }
        
        public static string PasswordConfirmT {
            get {
                return ResourceManager.GetString("PasswordConfirmT", resourceCulture);
            }
        }
        
        public static string PasswordError {
            get {
                return ResourceManager.GetString("PasswordError", resourceCulture);
            }
        }
        
        public static string PasswordT {
            get {
                return ResourceManager.GetString("PasswordT", resourceCulture);
            }
        }
        
        public static string Path {
            get {
                return ResourceManager.GetString("Path", resourceCulture);
            }
        }
        
        public static string PropClone {
            get {
                return ResourceManager.GetString("PropClone", resourceCulture);
            }
        }
        
        public static string PropEdit {
            get {
                return ResourceManager.GetString("PropEdit", resourceCulture);
            }
        }
        
        public static string PropEditorTitle {
            get {
                return ResourceManager.GetString("PropEditorTitle", resourceCulture);
            }
        }
        
        public static string Properties {
            get {
                return ResourceManager.GetString("Properties", resourceCulture);
            }
        }
        
        public static string PropName {
            get {
                return ResourceManager.GetString("PropName", resourceCulture);
            }
        }
        
        public static string PropRemove {
            get {
                return ResourceManager.GetString("PropRemove", resourceCulture);
            }
        }
        
        public static string PropType {
            get {
                return ResourceManager.GetString("PropType", resourceCulture);
            }
        }
        
        public static string PropTypeDisplay {
            get {
                return ResourceManager.GetString("PropTypeDisplay", resourceCulture);
            }
        }
        
        public static string PropValue {
            get {
                return ResourceManager.GetString("PropValue", resourceCulture);
            }
        }
        
        public static string Remove {
            get {
                return ResourceManager.GetString("Remove", resourceCulture);
            }
        }
        
        public static string RemoveDSPath {
            get {
                return ResourceManager.GetString("RemoveDSPath", resourceCulture);
            }
        }
        
        public static string RemoveGroupDatasource {
            get {
                return ResourceManager.GetString("RemoveGroupDatasource", resourceCulture);
            }
        }
        
        public static string RemoveGroupMenu {
            get {
                return ResourceManager.GetString("RemoveGroupMenu", resourceCulture);
            }
        }
        
        public static string RemovePropValue {
            get {
                return ResourceManager.GetString("RemovePropValue", resourceCulture);
            }
        }
        
        public static string RemoveRight {
            get {
                return ResourceManager.GetString("RemoveRight", resourceCulture);
            }
        }
        
        public static string RemoveUserFromGroup {
            get {
                return ResourceManager.GetString("RemoveUserFromGroup", resourceCulture);
            }
        }
        
        public static string RemoveUserGroup {
            get {
                return ResourceManager.GetString("RemoveUserGroup", resourceCulture);
            }
        }
        
        public static string RemoveUserLogin {
            get {
                return ResourceManager.GetString("RemoveUserLogin", resourceCulture);
            }
        }
        
        public static string Resources {
            get {
                return ResourceManager.GetString("Resources", resourceCulture);
            }
        }
        
        public static string Right {
            get {
                return ResourceManager.GetString("Right", resourceCulture);
            }
        }
        
        public static string RightResources {
            get {
                return ResourceManager.GetString("RightResources", resourceCulture);
            }
        }
        
        public static string Rights {
            get {
                return ResourceManager.GetString("Rights", resourceCulture);
            }
        }
        
        public static string SecureSectionTitle {
            get {
                return ResourceManager.GetString("SecureSectionTitle", resourceCulture);
            }
        }
        
        public static string SelectMenuRight {
            get {
                return ResourceManager.GetString("SelectMenuRight", resourceCulture);
            }
        }
        
        public static string SelectResource {
            get {
                return ResourceManager.GetString("SelectResource", resourceCulture);
            }
        }
        
        public static string Self {
            get {
                return ResourceManager.GetString("Self", resourceCulture);
            }
        }
        
        public static string SelfDetailed {
            get {
                return ResourceManager.GetString("SelfDetailed", resourceCulture);
            }
        }
        
        public static string TypeDate {
            get {
                return ResourceManager.GetString("TypeDate", resourceCulture);
            }
        }
        
        public static string TypeMultivalues {
            get {
                return ResourceManager.GetString("TypeMultivalues", resourceCulture);
            }
        }
        
        public static string TypeNumeric {
            get {
                return ResourceManager.GetString("TypeNumeric", resourceCulture);
            }
        }
        
        public static string TypeString {
            get {
                return ResourceManager.GetString("TypeString", resourceCulture);
            }
        }
        
        public static string TypeTime {
            get {
                return ResourceManager.GetString("TypeTime", resourceCulture);
            }
        }
        
        public static string TypeTimestamp {
            get {
                return ResourceManager.GetString("TypeTimestamp", resourceCulture);
            }
        }
        
        public static string TypeUnknown {
            get {
                return ResourceManager.GetString("TypeUnknown", resourceCulture);
            }
        }
        
        public static string Undefined {
            get {
                return ResourceManager.GetString("Undefined", resourceCulture);
            }
        }
        
        public static string UpdatePropValue {
            get {
                return ResourceManager.GetString("UpdatePropValue", resourceCulture);
            }
        }
        
        public static string UserActive {
            get {
                return ResourceManager.GetString("UserActive", resourceCulture);
            }
        }
        
        public static string UserCAL {
            get {
                return ResourceManager.GetString("UserCAL", resourceCulture);
            }
        }
        
        public static string UserClone {
            get {
                return ResourceManager.GetString("UserClone", resourceCulture);
            }
        }
        
        public static string UserEdit {
            get {
                return ResourceManager.GetString("UserEdit", resourceCulture);
            }
        }
        
        public static string UserEditorTitle {
            get {
                return ResourceManager.GetString("UserEditorTitle", resourceCulture);
            }
        }
        
        public static string UserGroups {
            get {
                return ResourceManager.GetString("UserGroups", resourceCulture);
            }
        }
        
        public static string UserID {
            get {
                return ResourceManager.GetString("UserID", resourceCulture);
            }
        }
        
        public static string UserIDT {
            get {
                return ResourceManager.GetString("UserIDT", resourceCulture);
            }
        }
        
        public static string UserInactive {
            get {
                return ResourceManager.GetString("UserInactive", resourceCulture);
            }
        }
        
        public static string UserLogins {
            get {
                return ResourceManager.GetString("UserLogins", resourceCulture);
            }
        }
        
        public static string UserLoginsTitle {
            get {
                return ResourceManager.GetString("UserLoginsTitle", resourceCulture);
            }
        }
        
        public static string UserName {
            get {
                return ResourceManager.GetString("UserName", resourceCulture);
            }
        }
        
        public static string UserRemove {
            get {
                return ResourceManager.GetString("UserRemove", resourceCulture);
            }
        }
        
        public static string Users {
            get {
                return ResourceManager.GetString("Users", resourceCulture);
            }
        }
        
        public static string UsersValues {
            get {
                return ResourceManager.GetString("UsersValues", resourceCulture);
            }
        }
        
        public static string UserWebBuilder {
            get {
                return ResourceManager.GetString("UserWebBuilder", resourceCulture);
            }
        }
        
        public static string WebMenu {
            get {
                return ResourceManager.GetString("WebMenu", resourceCulture);
            }
        }
    }
}
