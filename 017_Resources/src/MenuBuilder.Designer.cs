namespace Resources {
    /// <summary>
    ///   Classe di risorse fortemente tipizzata per la ricerca di stringhe localizzate e così via.
    /// </summary>
    // Questa classe è stata generata automaticamente da StronglyTypedResourceBuilder
    // con uno strumento quale ResGen o Visual Studio.
    // Per aggiungere o rimuovere un membro, modificare il file con estensione ResX ed eseguire nuovamente ResGen
    // con l'opzione /str oppure ricompilare il progetto VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class MenuBuilder {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MenuBuilder() {
        }
        
        /// <summary>
        ///   Restituisce l'istanza di ResourceManager nella cache utilizzata da questa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.MenuBuilder", typeof(MenuBuilder).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Esegue l'override della proprietà CurrentUICulture del thread corrente per tutte le
        ///   ricerche di risorse eseguite utilizzando questa classe di risorse fortemente tipizzata.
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
        
        public static string AllowAllDS {
            get {
                return ResourceManager.GetString("AllowAllDS", resourceCulture);
            }
        }
        
        public static string AllowDS {
            get {
                return ResourceManager.GetString("AllowDS", resourceCulture);
            }
        }
        
        public static string Apply {
            get {
                return ResourceManager.GetString("Apply", resourceCulture);
            }
        }
        
        public static string ApplyConfirm {
            get {
                return ResourceManager.GetString("ApplyConfirm", resourceCulture);
            }
        }
        
        public static string ASCIIFile {
            get {
                return ResourceManager.GetString("ASCIIFile", resourceCulture);
            }
        }
        
        public static string BrowseAsCalendar {
            get {
                return ResourceManager.GetString("BrowseAsCalendar", resourceCulture);
            }
        }
        
        public static string BrowseWFV {
            get {
                return ResourceManager.GetString("BrowseWFV", resourceCulture);
            }
        }
        
        public static string Builder {
            get {
                return ResourceManager.GetString("Builder", resourceCulture);
            }
        }
        
        public static string BuilderProjects {
            get {
                return ResourceManager.GetString("BuilderProjects", resourceCulture);
            }
        }
        
        public static string CalendarView {
            get {
                return ResourceManager.GetString("CalendarView", resourceCulture);
            }
        }
        
        public static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        
        public static string Continue {
            get {
                return ResourceManager.GetString("Continue", resourceCulture);
            }
        }
        
        public static string Copy {
            get {
                return ResourceManager.GetString("Copy", resourceCulture);
            }
        }
        
        public static string Cube {
            get {
                return ResourceManager.GetString("Cube", resourceCulture);
            }
        }
        
        public static string CubeFormats {
            get {
                return ResourceManager.GetString("CubeFormats", resourceCulture);
            }
        }
        
        public static string CustomIco {
            get {
                return ResourceManager.GetString("CustomIco", resourceCulture);
            }
        }
        
        public static string CustomPattern {
            get {
                return ResourceManager.GetString("CustomPattern", resourceCulture);
            }
        }
        
        public static string Cut {
            get {
                return ResourceManager.GetString("Cut", resourceCulture);
            }
        }
        
        public static string DailyFiles {
            get {
                return ResourceManager.GetString("DailyFiles", resourceCulture);
            }
        }
        
        public static string Datasources {
            get {
                return ResourceManager.GetString("Datasources", resourceCulture);
            }
        }
        
        public static string DateRef {
            get {
                return ResourceManager.GetString("DateRef", resourceCulture);
            }
        }
        
        public static string DBFormats {
            get {
                return ResourceManager.GetString("DBFormats", resourceCulture);
            }
        }
        
        public static string DestExcelDBDesc {
            get {
                return ResourceManager.GetString("DestExcelDBDesc", resourceCulture);
            }
        }
        
        public static string DestFileDesc {
            get {
                return ResourceManager.GetString("DestFileDesc", resourceCulture);
            }
        }
        
        public static string DisSubFolders {
            get {
                return ResourceManager.GetString("DisSubFolders", resourceCulture);
            }
        }
        
        public static string DontSave {
            get {
                return ResourceManager.GetString("DontSave", resourceCulture);
            }
        }
        
        public static string Error {
            get {
                return ResourceManager.GetString("Error", resourceCulture);
            }
        }
        
        public static string ErrorGettingMimeTypes {
            get {
                return ResourceManager.GetString("ErrorGettingMimeTypes", resourceCulture);
            }
        }
        
        public static string ErrorGettingWFVItems {
            get {
                return ResourceManager.GetString("ErrorGettingWFVItems", resourceCulture);
            }
        }
        
        public static string ErrorLoadingWMU {
            get {
                return ResourceManager.GetString("ErrorLoadingWMU", resourceCulture);
            }
        }
        
        public static string ErrorSavingWMU {
            get {
                return ResourceManager.GetString("ErrorSavingWMU", resourceCulture);
            }
        }
        
        public static string ErrorUploadingFile {
            get {
                return ResourceManager.GetString("ErrorUploadingFile", resourceCulture);
            }
        }
        
        public static string Excel {
            get {
                return ResourceManager.GetString("Excel", resourceCulture);
            }
        }
        
        public static string ExcelPivot {
            get {
                return ResourceManager.GetString("ExcelPivot", resourceCulture);
            }
        }
        
        public static string ExistingFile {
            get {
                return ResourceManager.GetString("ExistingFile", resourceCulture);
            }
        }
        
        public static string Filename {
            get {
                return ResourceManager.GetString("Filename", resourceCulture);
            }
        }
        
        public static string FilePath {
            get {
                return ResourceManager.GetString("FilePath", resourceCulture);
            }
        }
        
        public static string Folder {
            get {
                return ResourceManager.GetString("Folder", resourceCulture);
            }
        }
        
        public static string FolderPath {
            get {
                return ResourceManager.GetString("FolderPath", resourceCulture);
            }
        }
        
        public static string Format {
            get {
                return ResourceManager.GetString("Format", resourceCulture);
            }
        }
        
        public static string FormattedTextFile {
            get {
                return ResourceManager.GetString("FormattedTextFile", resourceCulture);
            }
        }
        
        public static string General {
            get {
                return ResourceManager.GetString("General", resourceCulture);
            }
        }
        
        public static string HideEmptFolders {
            get {
                return ResourceManager.GetString("HideEmptFolders", resourceCulture);
            }
        }
        
        public static string HideExtFiles {
            get {
                return ResourceManager.GetString("HideExtFiles", resourceCulture);
            }
        }
        
        public static string HideFileMask {
            get {
                return ResourceManager.GetString("HideFileMask", resourceCulture);
            }
        }
        
        public static string HideIDs {
            get {
                return ResourceManager.GetString("HideIDs", resourceCulture);
            }
        }
        
        public static string HideLocalDS {
            get {
                return ResourceManager.GetString("HideLocalDS", resourceCulture);
            }
        }
        
        public static string InsertBuilder {
            get {
                return ResourceManager.GetString("InsertBuilder", resourceCulture);
            }
        }
        
        public static string InsertFolder {
            get {
                return ResourceManager.GetString("InsertFolder", resourceCulture);
            }
        }
        
        public static string InsertLinkFile {
            get {
                return ResourceManager.GetString("InsertLinkFile", resourceCulture);
            }
        }
        
        public static string InsertQuery {
            get {
                return ResourceManager.GetString("InsertQuery", resourceCulture);
            }
        }
        
        public static string InsertReport {
            get {
                return ResourceManager.GetString("InsertReport", resourceCulture);
            }
        }
        
        public static string InsertSharedFolder {
            get {
                return ResourceManager.GetString("InsertSharedFolder", resourceCulture);
            }
        }
        
        public static string InsertStaticQuery {
            get {
                return ResourceManager.GetString("InsertStaticQuery", resourceCulture);
            }
        }
        
        public static string InsertStaticReport {
            get {
                return ResourceManager.GetString("InsertStaticReport", resourceCulture);
            }
        }
        
        public static string InsertURL {
            get {
                return ResourceManager.GetString("InsertURL", resourceCulture);
            }
        }
        
        public static string ItemAlias {
            get {
                return ResourceManager.GetString("ItemAlias", resourceCulture);
            }
        }
        
        public static string LinkFile {
            get {
                return ResourceManager.GetString("LinkFile", resourceCulture);
            }
        }
        
        public static string Loading {
            get {
                return ResourceManager.GetString("Loading", resourceCulture);
            }
        }
        
        public static string MenuBuilderSectionTitle {
            get {
                return ResourceManager.GetString("MenuBuilderSectionTitle", resourceCulture);
            }
        }
        
        public static string MimePath {
            get {
                return ResourceManager.GetString("MimePath", resourceCulture);
            }
        }
        
        public static string MonthlyFiles {
            get {
                return ResourceManager.GetString("MonthlyFiles", resourceCulture);
            }
        }
        
        public static string New {
            get {
                return ResourceManager.GetString("New", resourceCulture);
            }
        }
        
        public static string No {
            get {
                return ResourceManager.GetString("No", resourceCulture);
            }
        }
        
        public static string NoCustomIco {
            get {
                return ResourceManager.GetString("NoCustomIco", resourceCulture);
            }
        }
        
        public static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        
        public static string Open {
            get {
                return ResourceManager.GetString("Open", resourceCulture);
            }
        }
        
        public static string OWC {
            get {
                return ResourceManager.GetString("OWC", resourceCulture);
            }
        }
        
        public static string Paste {
            get {
                return ResourceManager.GetString("Paste", resourceCulture);
            }
        }
        
        public static string Query {
            get {
                return ResourceManager.GetString("Query", resourceCulture);
            }
        }
        
        public static string QueryItem {
            get {
                return ResourceManager.GetString("QueryItem", resourceCulture);
            }
        }
        
        public static string ReadOnly {
            get {
                return ResourceManager.GetString("ReadOnly", resourceCulture);
            }
        }
        
        public static string Replace {
            get {
                return ResourceManager.GetString("Replace", resourceCulture);
            }
        }
        
        public static string Report {
            get {
                return ResourceManager.GetString("Report", resourceCulture);
            }
        }
        
        public static string ReportItem {
            get {
                return ResourceManager.GetString("ReportItem", resourceCulture);
            }
        }
        
        public static string Save {
            get {
                return ResourceManager.GetString("Save", resourceCulture);
            }
        }
        
        public static string SaveAs {
            get {
                return ResourceManager.GetString("SaveAs", resourceCulture);
            }
        }
        
        public static string SaveChangesConfirm {
            get {
                return ResourceManager.GetString("SaveChangesConfirm", resourceCulture);
            }
        }
        
        public static string SharedFolder {
            get {
                return ResourceManager.GetString("SharedFolder", resourceCulture);
            }
        }
        
        public static string ShowFileMask {
            get {
                return ResourceManager.GetString("ShowFileMask", resourceCulture);
            }
        }
        
        public static string ShowIDs {
            get {
                return ResourceManager.GetString("ShowIDs", resourceCulture);
            }
        }
        
        public static string ShowItemTypeAsFolder {
            get {
                return ResourceManager.GetString("ShowItemTypeAsFolder", resourceCulture);
            }
        }
        
        public static string SSDKey {
            get {
                return ResourceManager.GetString("SSDKey", resourceCulture);
            }
        }
        
        public static string SSDKeyEmpty {
            get {
                return ResourceManager.GetString("SSDKeyEmpty", resourceCulture);
            }
        }
        
        public static string SSDOEM {
            get {
                return ResourceManager.GetString("SSDOEM", resourceCulture);
            }
        }
        
        public static string SSDURLNoValid {
            get {
                return ResourceManager.GetString("SSDURLNoValid", resourceCulture);
            }
        }
        
        public static string StaticCubePath {
            get {
                return ResourceManager.GetString("StaticCubePath", resourceCulture);
            }
        }
        
        public static string StaticQuery {
            get {
                return ResourceManager.GetString("StaticQuery", resourceCulture);
            }
        }
        
        public static string StaticQueryPath {
            get {
                return ResourceManager.GetString("StaticQueryPath", resourceCulture);
            }
        }
        
        public static string StaticReport {
            get {
                return ResourceManager.GetString("StaticReport", resourceCulture);
            }
        }
        
        public static string StaticReportPath {
            get {
                return ResourceManager.GetString("StaticReportPath", resourceCulture);
            }
        }
        
        public static string StdFilename {
            get {
                return ResourceManager.GetString("StdFilename", resourceCulture);
            }
        }
        
        public static string StdFormats {
            get {
                return ResourceManager.GetString("StdFormats", resourceCulture);
            }
        }
        
        public static string Target {
            get {
                return ResourceManager.GetString("Target", resourceCulture);
            }
        }
        
        public static string TargetBlank {
            get {
                return ResourceManager.GetString("TargetBlank", resourceCulture);
            }
        }
        
        public static string TargetSelf {
            get {
                return ResourceManager.GetString("TargetSelf", resourceCulture);
            }
        }
        
        public static string TargetTop {
            get {
                return ResourceManager.GetString("TargetTop", resourceCulture);
            }
        }
        
        public static string UnauthWMUFile {
            get {
                return ResourceManager.GetString("UnauthWMUFile", resourceCulture);
            }
        }
        
        public static string Untitled {
            get {
                return ResourceManager.GetString("Untitled", resourceCulture);
            }
        }
        
        public static string Upload {
            get {
                return ResourceManager.GetString("Upload", resourceCulture);
            }
        }
        
        public static string URL {
            get {
                return ResourceManager.GetString("URL", resourceCulture);
            }
        }
        
        public static string URLItem {
            get {
                return ResourceManager.GetString("URLItem", resourceCulture);
            }
        }
        
        public static string Visible {
            get {
                return ResourceManager.GetString("Visible", resourceCulture);
            }
        }
        
        public static string WFVPath {
            get {
                return ResourceManager.GetString("WFVPath", resourceCulture);
            }
        }
        
        public static string YearlyFiles {
            get {
                return ResourceManager.GetString("YearlyFiles", resourceCulture);
            }
        }
    }
}
