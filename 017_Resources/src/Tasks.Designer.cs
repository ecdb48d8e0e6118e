namespace Resources {
    using System;
    
    
    /// <summary>
    ///   Une classe de ressource fortement typée, destinée, entre autres, à la consultation des chaînes localisées.
    /// </summary>
    // Cette classe a été générée automatiquement par la classe StronglyTypedResourceBuilder
    // à l'aide d'un outil, tel que ResGen ou Visual Studio.
    // Pour ajouter ou supprimer un membre, modifiez votre fichier .ResX, puis réexécutez ResGen
    // avec l'option /str ou régénérez votre projet VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Tasks {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Tasks() {
        }
        
        /// <summary>
        ///   Retourne l'instance ResourceManager mise en cache utilisée par cette classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.Tasks", typeof(Tasks).Assembly);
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
        
        public static string AccountInformation {
            get {
                return ResourceManager.GetString("AccountInformation", resourceCulture);
            }
        }
        
        public static string Active {
            get {
                return ResourceManager.GetString("Active", resourceCulture);
            }
        }
        
        public static string AllViewsInSameSheet {
            get {
                return ResourceManager.GetString("AllViewsInSameSheet", resourceCulture);
            }
        }
        
        public static string Append {
            get {
                return ResourceManager.GetString("Append", resourceCulture);
            }
        }
        
        public static string April {
            get {
                return ResourceManager.GetString("April", resourceCulture);
            }
        }
        
        public static string August {
            get {
                return ResourceManager.GetString("August", resourceCulture);
            }
        }
        
        public static string AvailTasks {
            get {
                return ResourceManager.GetString("AvailTasks", resourceCulture);
            }
        }
        
        public static string Back {
            get {
                return ResourceManager.GetString("Back", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string Change {
            get {
                return ResourceManager.GetString("Change", resourceCulture);
            }
        }
        
        public static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }
        
        public static string Comment_c {
            get {
                return ResourceManager.GetString("Comment_c", resourceCulture);
            }
        }
        
        public static string ConfirmDeleteSchedule {
            get {
                return ResourceManager.GetString("ConfirmDeleteSchedule", resourceCulture);
            }
        }
        
        public static string ConfirmDeleteTask {
            get {
                return ResourceManager.GetString("ConfirmDeleteTask", resourceCulture);
            }
        }
        
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        public static string CreateTask {
            get {
                return ResourceManager.GetString("CreateTask", resourceCulture);
            }
        }
        
        public static string CubeName {
            get {
                return ResourceManager.GetString("CubeName", resourceCulture);
            }
        }
        
        public static string CubeOLAPName {
            get {
                return ResourceManager.GetString("CubeOLAPName", resourceCulture);
            }
        }
        
        public static string Daily {
            get {
                return ResourceManager.GetString("Daily", resourceCulture);
            }
        }
        
        public static string DataSource {
            get {
                return ResourceManager.GetString("DataSource", resourceCulture);
            }
        }
        
        public static string Days {
            get {
                return ResourceManager.GetString("Days", resourceCulture);
            }
        }
        
        public static string DDITaskWarning {
            get {
                return ResourceManager.GetString("DDITaskWarning", resourceCulture);
            }
        }
        
        public static string December {
            get {
                return ResourceManager.GetString("December", resourceCulture);
            }
        }
        
        public static string DeleteSchedule {
            get {
                return ResourceManager.GetString("DeleteSchedule", resourceCulture);
            }
        }
        
        public static string DeleteTask {
            get {
                return ResourceManager.GetString("DeleteTask", resourceCulture);
            }
        }
        
        public static string DeleteWhenDone {
            get {
                return ResourceManager.GetString("DeleteWhenDone", resourceCulture);
            }
        }
        
        public static string DestTitle {
            get {
                return ResourceManager.GetString("DestTitle", resourceCulture);
            }
        }
        
        public static string DirDest {
            get {
                return ResourceManager.GetString("DirDest", resourceCulture);
            }
        }
        
        public static string DoPostTreatment {
            get {
                return ResourceManager.GetString("DoPostTreatment", resourceCulture);
            }
        }
        
        public static string Duration {
            get {
                return ResourceManager.GetString("Duration", resourceCulture);
            }
        }
        
        public static string EndDate {
            get {
                return ResourceManager.GetString("EndDate", resourceCulture);
            }
        }
        
        public static string EraseContent {
            get {
                return ResourceManager.GetString("EraseContent", resourceCulture);
            }
        }
        
        public static string EraseFile {
            get {
                return ResourceManager.GetString("EraseFile", resourceCulture);
            }
        }
        
        public static string EraseSheet {
            get {
                return ResourceManager.GetString("EraseSheet", resourceCulture);
            }
        }
        
        public static string Error_ScheduleName_Missing {
            get {
                return ResourceManager.GetString("Error_ScheduleName_Missing", resourceCulture);
            }
        }
        
        public static string Error_ScheduleName_NoRunPermission {
            get {
                return ResourceManager.GetString("Error_ScheduleName_NoRunPermission", resourceCulture);
            }
        }
        
        public static string ErrorSavingSchedule {
            get {
                return ResourceManager.GetString("ErrorSavingSchedule", resourceCulture);
            }
        }
        
        public static string ErrorSavingTask {
            get {
                return ResourceManager.GetString("ErrorSavingTask", resourceCulture);
            }
        }
        
        public static string FailMgt_CriticalTask {
            get {
                return ResourceManager.GetString("FailMgt_CriticalTask", resourceCulture);
            }
        }
        
        public static string FailMgt_DefaultBodyMail {
            get {
                return ResourceManager.GetString("FailMgt_DefaultBodyMail", resourceCulture);
            }
        }
        
        public static string FailMgt_DefaultSubjectMail {
            get {
                return ResourceManager.GetString("FailMgt_DefaultSubjectMail", resourceCulture);
            }
        }
        
        public static string FailMgt_LogError {
            get {
                return ResourceManager.GetString("FailMgt_LogError", resourceCulture);
            }
        }
        
        public static string FailMgt_Mail {
            get {
                return ResourceManager.GetString("FailMgt_Mail", resourceCulture);
            }
        }
        
        public static string FailMgt_MailBodyLabel {
            get {
                return ResourceManager.GetString("FailMgt_MailBodyLabel", resourceCulture);
            }
        }
        
        public static string FailMgt_MailFromLabel {
            get {
                return ResourceManager.GetString("FailMgt_MailFromLabel", resourceCulture);
            }
        }
        
        public static string FailMgt_MailSubjectLabel {
            get {
                return ResourceManager.GetString("FailMgt_MailSubjectLabel", resourceCulture);
            }
        }
        
        public static string FailMgt_MailToLabel {
            get {
                return ResourceManager.GetString("FailMgt_MailToLabel", resourceCulture);
            }
        }
        
        public static string FailMgt_Title {
            get {
                return ResourceManager.GetString("FailMgt_Title", resourceCulture);
            }
        }
        
        public static string February {
            get {
                return ResourceManager.GetString("February", resourceCulture);
            }
        }
        
        public static string FileDest {
            get {
                return ResourceManager.GetString("FileDest", resourceCulture);
            }
        }
        
        public static string Finish {
            get {
                return ResourceManager.GetString("Finish", resourceCulture);
            }
        }
        
        public static string First {
            get {
                return ResourceManager.GetString("First", resourceCulture);
            }
        }
        
        public static string FormatFile {
            get {
                return ResourceManager.GetString("FormatFile", resourceCulture);
            }
        }
        
        public static string Fourth {
            get {
                return ResourceManager.GetString("Fourth", resourceCulture);
            }
        }
        
        public static string Frequency {
            get {
                return ResourceManager.GetString("Frequency", resourceCulture);
            }
        }
        
        public static string Frequency_c {
            get {
                return ResourceManager.GetString("Frequency_c", resourceCulture);
            }
        }
        
        public static string Friday {
            get {
                return ResourceManager.GetString("Friday", resourceCulture);
            }
        }
        
        public static string GeneralTitle {
            get {
                return ResourceManager.GetString("GeneralTitle", resourceCulture);
            }
        }
        
        public static string HourDurationRequired {
            get {
                return ResourceManager.GetString("HourDurationRequired", resourceCulture);
            }
        }
        
        public static string Hours {
            get {
                return ResourceManager.GetString("Hours", resourceCulture);
            }
        }
        
        public static string Import {
            get {
                return ResourceManager.GetString("Import", resourceCulture);
            }
        }
        
        public static string Import_ConvertPaths {
            get {
                return ResourceManager.GetString("Import_ConvertPaths", resourceCulture);
            }
        }
        
        public static string Import_OverwriteTasks {
            get {
                return ResourceManager.GetString("Import_OverwriteTasks", resourceCulture);
            }
        }
        
        public static string Import_XMLFile {
            get {
                return ResourceManager.GetString("Import_XMLFile", resourceCulture);
            }
        }
        
        public static string ImportTasks {
            get {
                return ResourceManager.GetString("ImportTasks", resourceCulture);
            }
        }
        
        public static string ImportTasks_CannotLoadXMLFile {
            get {
                return ResourceManager.GetString("ImportTasks_CannotLoadXMLFile", resourceCulture);
            }
        }
        
        public static string ImportTasks_NoXMLFile {
            get {
                return ResourceManager.GetString("ImportTasks_NoXMLFile", resourceCulture);
            }
        }
        
        public static string ImportTasksConvertPaths {
            get {
                return ResourceManager.GetString("ImportTasksConvertPaths", resourceCulture);
            }
        }
        
        public static string ImportTasksInfos {
            get {
                return ResourceManager.GetString("ImportTasksInfos", resourceCulture);
            }
        }
        
        public static string ImportTasksInfos2 {
            get {
                return ResourceManager.GetString("ImportTasksInfos2", resourceCulture);
            }
        }
        
        public static string ImportTasksRes_Auth {
            get {
                return ResourceManager.GetString("ImportTasksRes_Auth", resourceCulture);
            }
        }
        
        public static string ImportTasksRes_AuthDB {
            get {
                return ResourceManager.GetString("ImportTasksRes_AuthDB", resourceCulture);
            }
        }
        
        public static string ImportTasksRes_BuilderPath {
            get {
                return ResourceManager.GetString("ImportTasksRes_BuilderPath", resourceCulture);
            }
        }
        
        public static string ImportTasksRes_ProfileRun {
            get {
                return ResourceManager.GetString("ImportTasksRes_ProfileRun", resourceCulture);
            }
        }
        
        public static string IncludeHorizHeadings {
            get {
                return ResourceManager.GetString("IncludeHorizHeadings", resourceCulture);
            }
        }
        
        public static string Insert {
            get {
                return ResourceManager.GetString("Insert", resourceCulture);
            }
        }
        
        public static string Interval {
            get {
                return ResourceManager.GetString("Interval", resourceCulture);
            }
        }
        
        public static string InvalidField {
            get {
                return ResourceManager.GetString("InvalidField", resourceCulture);
            }
        }
        
        public static string InvalidHourRepeatDuration {
            get {
                return ResourceManager.GetString("InvalidHourRepeatDuration", resourceCulture);
            }
        }
        
        public static string InvalidInterval {
            get {
                return ResourceManager.GetString("InvalidInterval", resourceCulture);
            }
        }
        
        public static string InvalidMinuteRepeatDuration {
            get {
                return ResourceManager.GetString("InvalidMinuteRepeatDuration", resourceCulture);
            }
        }
        
        public static string InvalidMonthDay {
            get {
                return ResourceManager.GetString("InvalidMonthDay", resourceCulture);
            }
        }
        
        public static string InvalidRepeatInterval {
            get {
                return ResourceManager.GetString("InvalidRepeatInterval", resourceCulture);
            }
        }
        
        public static string January {
            get {
                return ResourceManager.GetString("January", resourceCulture);
            }
        }
        
        public static string July {
            get {
                return ResourceManager.GetString("July", resourceCulture);
            }
        }
        
        public static string June {
            get {
                return ResourceManager.GetString("June", resourceCulture);
            }
        }
        
        public static string Last {
            get {
                return ResourceManager.GetString("Last", resourceCulture);
            }
        }
        
        public static string March {
            get {
                return ResourceManager.GetString("March", resourceCulture);
            }
        }
        
        public static string May {
            get {
                return ResourceManager.GetString("May", resourceCulture);
            }
        }
        
        public static string MenuAlias {
            get {
                return ResourceManager.GetString("MenuAlias", resourceCulture);
            }
        }
        
        public static string MenuItem {
            get {
                return ResourceManager.GetString("MenuItem", resourceCulture);
            }
        }
        
        public static string MenuItem2 {
            get {
                return ResourceManager.GetString("MenuItem2", resourceCulture);
            }
        }
        
        public static string MinuteDurationRequired {
            get {
                return ResourceManager.GetString("MinuteDurationRequired", resourceCulture);
            }
        }
        
        public static string Minutes {
            get {
                return ResourceManager.GetString("Minutes", resourceCulture);
            }
        }
        
        public static string Monday {
            get {
                return ResourceManager.GetString("Monday", resourceCulture);
            }
        }
        
        public static string Monthly {
            get {
                return ResourceManager.GetString("Monthly", resourceCulture);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        public static string NewExportTaskPageTitle {
            get {
                return ResourceManager.GetString("NewExportTaskPageTitle", resourceCulture);
            }
        }
        
        public static string NewGenericTask {
            get {
                return ResourceManager.GetString("NewGenericTask", resourceCulture);
            }
        }
        
        public static string NewGenericTaskPageTitle {
            get {
                return ResourceManager.GetString("NewGenericTaskPageTitle", resourceCulture);
            }
        }
        
        public static string NewSchedule {
            get {
                return ResourceManager.GetString("NewSchedule", resourceCulture);
            }
        }
        
        public static string NewScheduleName {
            get {
                return ResourceManager.GetString("NewScheduleName", resourceCulture);
            }
        }
        
        public static string NewSchedulePageTitle {
            get {
                return ResourceManager.GetString("NewSchedulePageTitle", resourceCulture);
            }
        }
        
        public static string NewSqlTask {
            get {
                return ResourceManager.GetString("NewSqlTask", resourceCulture);
            }
        }
        
        public static string NewSQLTaskPageTitle {
            get {
                return ResourceManager.GetString("NewSQLTaskPageTitle", resourceCulture);
            }
        }
        
        public static string NewTaskName {
            get {
                return ResourceManager.GetString("NewTaskName", resourceCulture);
            }
        }
        
        public static string None {
            get {
                return ResourceManager.GetString("None", resourceCulture);
            }
        }
        
        public static string November {
            get {
                return ResourceManager.GetString("November", resourceCulture);
            }
        }
        
        public static string Now {
            get {
                return ResourceManager.GetString("Now", resourceCulture);
            }
        }
        
        public static string October {
            get {
                return ResourceManager.GetString("October", resourceCulture);
            }
        }
        
        public static string OfMonth {
            get {
                return ResourceManager.GetString("OfMonth", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string Once {
            get {
                return ResourceManager.GetString("Once", resourceCulture);
            }
        }
        
        public static string Others {
            get {
                return ResourceManager.GetString("Others", resourceCulture);
            }
        }
        
        public static string OutCnxTitle {
            get {
                return ResourceManager.GetString("OutCnxTitle", resourceCulture);
            }
        }
        
        public static string OutputFormat {
            get {
                return ResourceManager.GetString("OutputFormat", resourceCulture);
            }
        }
        
        public static string Owner {
            get {
                return ResourceManager.GetString("Owner", resourceCulture);
            }
        }
        
        public static string ParamIterateInfo {
            get {
                return ResourceManager.GetString("ParamIterateInfo", resourceCulture);
            }
        }
        
        public static string ParamIterateOn {
            get {
                return ResourceManager.GetString("ParamIterateOn", resourceCulture);
            }
        }
        
        public static string ParamTitle {
            get {
                return ResourceManager.GetString("ParamTitle", resourceCulture);
            }
        }
        
        public static string PivotName {
            get {
                return ResourceManager.GetString("PivotName", resourceCulture);
            }
        }
        
        public static string PostTreatmentTitle {
            get {
                return ResourceManager.GetString("PostTreatmentTitle", resourceCulture);
            }
        }
        
        public static string QueryName {
            get {
                return ResourceManager.GetString("QueryName", resourceCulture);
            }
        }
        
        public static string RelativePath {
            get {
                return ResourceManager.GetString("RelativePath", resourceCulture);
            }
        }
        
        public static string RepeatScheduledTask {
            get {
                return ResourceManager.GetString("RepeatScheduledTask", resourceCulture);
            }
        }
        
        public static string RepetitionTitle {
            get {
                return ResourceManager.GetString("RepetitionTitle", resourceCulture);
            }
        }
        
        public static string Replace {
            get {
                return ResourceManager.GetString("Replace", resourceCulture);
            }
        }
        
        public static string ReportBookName {
            get {
                return ResourceManager.GetString("ReportBookName", resourceCulture);
            }
        }
        
        public static string ReportName {
            get {
                return ResourceManager.GetString("ReportName", resourceCulture);
            }
        }
        
        public static string RequiredField {
            get {
                return ResourceManager.GetString("RequiredField", resourceCulture);
            }
        }
        
        public static string RunAs {
            get {
                return ResourceManager.GetString("RunAs", resourceCulture);
            }
        }
        
        public static string RunCommand {
            get {
                return ResourceManager.GetString("RunCommand", resourceCulture);
            }
        }
        
        public static string RunEvery {
            get {
                return ResourceManager.GetString("RunEvery", resourceCulture);
            }
        }
        
        public static string RunHighestPrivileges {
            get {
                return ResourceManager.GetString("RunHighestPrivileges", resourceCulture);
            }
        }
        
        public static string RunMonths {
            get {
                return ResourceManager.GetString("RunMonths", resourceCulture);
            }
        }
        
        public static string RunSchedule {
            get {
                return ResourceManager.GetString("RunSchedule", resourceCulture);
            }
        }
        
        public static string Runtask {
            get {
                return ResourceManager.GetString("Runtask", resourceCulture);
            }
        }
        
        public static string RunTasks {
            get {
                return ResourceManager.GetString("RunTasks", resourceCulture);
            }
        }
        
        public static string RunTasks_c {
            get {
                return ResourceManager.GetString("RunTasks_c", resourceCulture);
            }
        }
        
        public static string Saturday {
            get {
                return ResourceManager.GetString("Saturday", resourceCulture);
            }
        }
        
        public static string Sch_BeginDateGreaterEndDateError {
            get {
                return ResourceManager.GetString("Sch_BeginDateGreaterEndDateError", resourceCulture);
            }
        }
        
        public static string Sch_DurationGreaterIntervalError {
            get {
                return ResourceManager.GetString("Sch_DurationGreaterIntervalError", resourceCulture);
            }
        }
        
        public static string Sch_EmptyPassword {
            get {
                return ResourceManager.GetString("Sch_EmptyPassword", resourceCulture);
            }
        }
        
        public static string Sch_ExistScheduleNameError {
            get {
                return ResourceManager.GetString("Sch_ExistScheduleNameError", resourceCulture);
            }
        }
        
        public static string Sch_InvalidScheduleName {
            get {
                return ResourceManager.GetString("Sch_InvalidScheduleName", resourceCulture);
            }
        }
        
        public static string Sch_LastRunResult {
            get {
                return ResourceManager.GetString("Sch_LastRunResult", resourceCulture);
            }
        }
        
        public static string Sch_LastRunResultFailed {
            get {
                return ResourceManager.GetString("Sch_LastRunResultFailed", resourceCulture);
            }
        }
        
        public static string Sch_LastRunResultFailed1 {
            get {
                return ResourceManager.GetString("Sch_LastRunResultFailed1", resourceCulture);
            }
        }
        
        public static string Sch_LastRunResultFailed2 {
            get {
                return ResourceManager.GetString("Sch_LastRunResultFailed2", resourceCulture);
            }
        }
        
        public static string Sch_LastRunResultSucceeded {
            get {
                return ResourceManager.GetString("Sch_LastRunResultSucceeded", resourceCulture);
            }
        }
        
        public static string Sch_LastRunResultSucceeded1 {
            get {
                return ResourceManager.GetString("Sch_LastRunResultSucceeded1", resourceCulture);
            }
        }
        
        public static string Sch_LastRunTime {
            get {
                return ResourceManager.GetString("Sch_LastRunTime", resourceCulture);
            }
        }
        
        public static string Sch_LastRunTime1 {
            get {
                return ResourceManager.GetString("Sch_LastRunTime1", resourceCulture);
            }
        }
        
        public static string Sch_NextRunTime {
            get {
                return ResourceManager.GetString("Sch_NextRunTime", resourceCulture);
            }
        }
        
        public static string Sch_NextRunTime1 {
            get {
                return ResourceManager.GetString("Sch_NextRunTime1", resourceCulture);
            }
        }
        
        public static string Sch_NoDaySelectedError {
            get {
                return ResourceManager.GetString("Sch_NoDaySelectedError", resourceCulture);
            }
        }
        
        public static string Sch_NoMonthSelectedError {
            get {
                return ResourceManager.GetString("Sch_NoMonthSelectedError", resourceCulture);
            }
        }
        
        public static string Sch_NoScheduleNameError {
            get {
                return ResourceManager.GetString("Sch_NoScheduleNameError", resourceCulture);
            }
        }
        
        public static string Sch_NoTaskToRunError {
            get {
                return ResourceManager.GetString("Sch_NoTaskToRunError", resourceCulture);
            }
        }
        
        public static string Sch_TaskAlreadyRunError {
            get {
                return ResourceManager.GetString("Sch_TaskAlreadyRunError", resourceCulture);
            }
        }
        
        public static string Schedule_Confirm_Run {
            get {
                return ResourceManager.GetString("Schedule_Confirm_Run", resourceCulture);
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
        
        public static string ScheduleName {
            get {
                return ResourceManager.GetString("ScheduleName", resourceCulture);
            }
        }
        
        public static string Second {
            get {
                return ResourceManager.GetString("Second", resourceCulture);
            }
        }
        
        public static string September {
            get {
                return ResourceManager.GetString("September", resourceCulture);
            }
        }
        
        public static string SharedFolder {
            get {
                return ResourceManager.GetString("SharedFolder", resourceCulture);
            }
        }
        
        public static string ShareRunTitle {
            get {
                return ResourceManager.GetString("ShareRunTitle", resourceCulture);
            }
        }
        
        public static string ShareTooltip {
            get {
                return ResourceManager.GetString("ShareTooltip", resourceCulture);
            }
        }
        
        public static string SourceTitle {
            get {
                return ResourceManager.GetString("SourceTitle", resourceCulture);
            }
        }
        
        public static string SQL {
            get {
                return ResourceManager.GetString("SQL", resourceCulture);
            }
        }
        
        public static string StartDateTime {
            get {
                return ResourceManager.GetString("StartDateTime", resourceCulture);
            }
        }
        
        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        public static string Suffix {
            get {
                return ResourceManager.GetString("Suffix", resourceCulture);
            }
        }
        
        public static string Sunday {
            get {
                return ResourceManager.GetString("Sunday", resourceCulture);
            }
        }
        
        public static string TableDest {
            get {
                return ResourceManager.GetString("TableDest", resourceCulture);
            }
        }
        
        public static string Task_Confirm_Run {
            get {
                return ResourceManager.GetString("Task_Confirm_Run", resourceCulture);
            }
        }
        
        public static string Task_DestNotAllowed {
            get {
                return ResourceManager.GetString("Task_DestNotAllowed", resourceCulture);
            }
        }
        
        public static string Task_EmptyPassword {
            get {
                return ResourceManager.GetString("Task_EmptyPassword", resourceCulture);
            }
        }
        
        public static string Task_ExistTaskNameError {
            get {
                return ResourceManager.GetString("Task_ExistTaskNameError", resourceCulture);
            }
        }
        
        public static string Task_FMTRequired {
            get {
                return ResourceManager.GetString("Task_FMTRequired", resourceCulture);
            }
        }
        
        public static string Task_InvalidTaskName {
            get {
                return ResourceManager.GetString("Task_InvalidTaskName", resourceCulture);
            }
        }
        
        public static string Task_MenuItemNotExist {
            get {
                return ResourceManager.GetString("Task_MenuItemNotExist", resourceCulture);
            }
        }
        
        public static string Task_NoDataSourceError {
            get {
                return ResourceManager.GetString("Task_NoDataSourceError", resourceCulture);
            }
        }
        
        public static string Task_NoDestDirError {
            get {
                return ResourceManager.GetString("Task_NoDestDirError", resourceCulture);
            }
        }
        
        public static string Task_NoDestFileError {
            get {
                return ResourceManager.GetString("Task_NoDestFileError", resourceCulture);
            }
        }
        
        public static string Task_NoDestTableError {
            get {
                return ResourceManager.GetString("Task_NoDestTableError", resourceCulture);
            }
        }
        
        public static string Task_NoFormatFileError {
            get {
                return ResourceManager.GetString("Task_NoFormatFileError", resourceCulture);
            }
        }
        
        public static string Task_NoFromError {
            get {
                return ResourceManager.GetString("Task_NoFromError", resourceCulture);
            }
        }
        
        public static string Task_NoRunCommandError {
            get {
                return ResourceManager.GetString("Task_NoRunCommandError", resourceCulture);
            }
        }
        
        public static string Task_NoSQLError {
            get {
                return ResourceManager.GetString("Task_NoSQLError", resourceCulture);
            }
        }
        
        public static string Task_NoTaskNameError {
            get {
                return ResourceManager.GetString("Task_NoTaskNameError", resourceCulture);
            }
        }
        
        public static string Task_NoToError {
            get {
                return ResourceManager.GetString("Task_NoToError", resourceCulture);
            }
        }
        
        public static string Task_NoUserIDError {
            get {
                return ResourceManager.GetString("Task_NoUserIDError", resourceCulture);
            }
        }
        
        public static string Task_UsedJobError {
            get {
                return ResourceManager.GetString("Task_UsedJobError", resourceCulture);
            }
        }
        
        public static string Task_UsedJobError2 {
            get {
                return ResourceManager.GetString("Task_UsedJobError2", resourceCulture);
            }
        }
        
        public static string Task_WebMenuItemNotValid {
            get {
                return ResourceManager.GetString("Task_WebMenuItemNotValid", resourceCulture);
            }
        }
        
        public static string TaskName {
            get {
                return ResourceManager.GetString("TaskName", resourceCulture);
            }
        }
        
        public static string TaskNotScheduled {
            get {
                return ResourceManager.GetString("TaskNotScheduled", resourceCulture);
            }
        }
        
        public static string TASKS_ImportTasks {
            get {
                return ResourceManager.GetString("TASKS_ImportTasks", resourceCulture);
            }
        }
        
        public static string TASKS_RunTask {
            get {
                return ResourceManager.GetString("TASKS_RunTask", resourceCulture);
            }
        }
        
        public static string TASKS_Schedules {
            get {
                return ResourceManager.GetString("TASKS_Schedules", resourceCulture);
            }
        }
        
        public static string TASKS_Section_Title {
            get {
                return ResourceManager.GetString("TASKS_Section_Title", resourceCulture);
            }
        }
        
        public static string TASKS_Tasks {
            get {
                return ResourceManager.GetString("TASKS_Tasks", resourceCulture);
            }
        }
        
        public static string The {
            get {
                return ResourceManager.GetString("The", resourceCulture);
            }
        }
        
        public static string Third {
            get {
                return ResourceManager.GetString("Third", resourceCulture);
            }
        }
        
        public static string Thursday {
            get {
                return ResourceManager.GetString("Thursday", resourceCulture);
            }
        }
        
        public static string Title {
            get {
                return ResourceManager.GetString("Title", resourceCulture);
            }
        }
        
        public static string Tuesday {
            get {
                return ResourceManager.GetString("Tuesday", resourceCulture);
            }
        }
        
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        public static string UserID {
            get {
                return ResourceManager.GetString("UserID", resourceCulture);
            }
        }
        
        public static string VBScriptExport {
            get {
                return ResourceManager.GetString("VBScriptExport", resourceCulture);
            }
        }
        
        public static string Warning {
            get {
                return ResourceManager.GetString("Warning", resourceCulture);
            }
        }
        
        public static string Warning_c {
            get {
                return ResourceManager.GetString("Warning_c", resourceCulture);
            }
        }
        
        public static string Warning_RunScheduleShortcutParams {
            get {
                return ResourceManager.GetString("Warning_RunScheduleShortcutParams", resourceCulture);
            }
        }
        
        public static string Wednesday {
            get {
                return ResourceManager.GetString("Wednesday", resourceCulture);
            }
        }
        
        public static string Weekly {
            get {
                return ResourceManager.GetString("Weekly", resourceCulture);
            }
        }
        
        public static string Weeks {
            get {
                return ResourceManager.GetString("Weeks", resourceCulture);
            }
        }
        
        public static string WFVProject {
            get {
                return ResourceManager.GetString("WFVProject", resourceCulture);
            }
        }
        
        public static string WriteMode {
            get {
                return ResourceManager.GetString("WriteMode", resourceCulture);
            }
        }
    }
}
