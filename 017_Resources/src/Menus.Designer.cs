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
    public class Menus {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Menus() {
        }
        
        /// <summary>
        ///   Restituisce l'istanza di ResourceManager nella cache utilizzata da questa classe.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Resources.Menus", typeof(Menus).Assembly);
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
        
        public static string ErrPowerBI {
            get {
                return ResourceManager.GetString("ErrPowerBI", resourceCulture);
            }
        }
        
        public static string MenuShareFolder_CreateFolder {
            get {
                return ResourceManager.GetString("MenuShareFolder_CreateFolder", resourceCulture);
            }
        }
        
        public static string MenuShareFolder_CreateFolderMessage {
            get {
                return ResourceManager.GetString("MenuShareFolder_CreateFolderMessage", resourceCulture);
            }
        }
        
        public static string MenuShareFolder_DeleteConfirm {
            get {
                return ResourceManager.GetString("MenuShareFolder_DeleteConfirm", resourceCulture);
            }
        }
        
        public static string MenuShareFolder_DeleteWarning {
            get {
                return ResourceManager.GetString("MenuShareFolder_DeleteWarning", resourceCulture);
            }
        }
        
        public static string MenuShareFolder_ODataLink {
            get {
                return ResourceManager.GetString("MenuShareFolder_ODataLink", resourceCulture);
            }
        }
        
        public static string MenuShareFolder_RenameMessage {
            get {
                return ResourceManager.GetString("MenuShareFolder_RenameMessage", resourceCulture);
            }
        }
        
        public static string MenuShareFolder_ShareLink {
            get {
                return ResourceManager.GetString("MenuShareFolder_ShareLink", resourceCulture);
            }
        }
        
        public static string ReplaceExistingFile {
            get {
                return ResourceManager.GetString("ReplaceExistingFile", resourceCulture);
            }
        }
        
        public static string Share {
            get {
                return ResourceManager.GetString("Share", resourceCulture);
            }
        }
        
        public static string Share_Atom_Feed {
            get {
                return ResourceManager.GetString("Share_Atom_Feed", resourceCulture);
            }
        }
        
        public static string Share_AutoRun {
            get {
                return ResourceManager.GetString("Share_AutoRun", resourceCulture);
            }
        }
        
        public static string Share_ZALVIRO_Query {
            get {
                return ResourceManager.GetString("Share_ZALVIRO_Query", resourceCulture);
            }
        }
        
        public static string Share_DisplayParameters {
            get {
                return ResourceManager.GetString("Share_DisplayParameters", resourceCulture);
            }
        }
        
        public static string Share_DisplayResult {
            get {
                return ResourceManager.GetString("Share_DisplayResult", resourceCulture);
            }
        }
        
        public static string Share_DownloadLink {
            get {
                return ResourceManager.GetString("Share_DownloadLink", resourceCulture);
            }
        }
        
        public static string Share_Excel_PowerPivot_Data_Feed {
            get {
                return ResourceManager.GetString("Share_Excel_PowerPivot_Data_Feed", resourceCulture);
            }
        }
        
        public static string Share_Excel_WebQuery {
            get {
                return ResourceManager.GetString("Share_Excel_WebQuery", resourceCulture);
            }
        }
        
        public static string Share_Google_DataTable {
            get {
                return ResourceManager.GetString("Share_Google_DataTable", resourceCulture);
            }
        }
        
        public static string Share_OData {
            get {
                return ResourceManager.GetString("Share_OData", resourceCulture);
            }
        }
        
        public static string Share_OData_CacheDelay {
            get {
                return ResourceManager.GetString("Share_OData_CacheDelay", resourceCulture);
            }
        }
        
        public static string Share_OData_CacheGlobal {
            get {
                return ResourceManager.GetString("Share_OData_CacheGlobal", resourceCulture);
            }
        }
        
        public static string Share_OData_CacheNoExpiration {
            get {
                return ResourceManager.GetString("Share_OData_CacheNoExpiration", resourceCulture);
            }
        }
        
        public static string Share_OData_CacheUnit_Days {
            get {
                return ResourceManager.GetString("Share_OData_CacheUnit_Days", resourceCulture);
            }
        }
        
        public static string Share_OData_CacheUnit_Hours {
            get {
                return ResourceManager.GetString("Share_OData_CacheUnit_Hours", resourceCulture);
            }
        }
        
        public static string Share_OData_CacheUnit_Minutes {
            get {
                return ResourceManager.GetString("Share_OData_CacheUnit_Minutes", resourceCulture);
            }
        }
        
        public static string Share_OData_CacheUser {
            get {
                return ResourceManager.GetString("Share_OData_CacheUser", resourceCulture);
            }
        }
        
        public static string Share_OData_NoCache {
            get {
                return ResourceManager.GetString("Share_OData_NoCache", resourceCulture);
            }
        }
        
        public static string Share_QlikView_Script {
            get {
                return ResourceManager.GetString("Share_QlikView_Script", resourceCulture);
            }
        }
        
        public static string Share_REST_WebQuery {
            get {
                return ResourceManager.GetString("Share_REST_WebQuery", resourceCulture);
            }
        }
        
        public static string Share_ShowNavigationBar {
            get {
                return ResourceManager.GetString("Share_ShowNavigationBar", resourceCulture);
            }
        }
        
        public static string Share_TempShortUrlExcelWebQuery {
            get {
                return ResourceManager.GetString("Share_TempShortUrlExcelWebQuery", resourceCulture);
            }
        }
        
        public static string Share_TempShortUrlNotFound {
            get {
                return ResourceManager.GetString("Share_TempShortUrlNotFound", resourceCulture);
            }
        }
        
        public static string Share_Web {
            get {
                return ResourceManager.GetString("Share_Web", resourceCulture);
            }
        }
        
        public static string ShowParameters_AllViewsInSameSheet {
            get {
                return ResourceManager.GetString("ShowParameters_AllViewsInSameSheet", resourceCulture);
            }
        }
        
        public static string ShowParameters_CreatePivot {
            get {
                return ResourceManager.GetString("ShowParameters_CreatePivot", resourceCulture);
            }
        }
        
        public static string ShowParameters_CreateTask {
            get {
                return ResourceManager.GetString("ShowParameters_CreateTask", resourceCulture);
            }
        }
        
        public static string ShowParameters_LocalExport {
            get {
                return ResourceManager.GetString("ShowParameters_LocalExport", resourceCulture);
            }
        }
        
        public static string ShowParameters_Others {
            get {
                return ResourceManager.GetString("ShowParameters_Others", resourceCulture);
            }
        }
        
        public static string ShowParameters_OutputFormat {
            get {
                return ResourceManager.GetString("ShowParameters_OutputFormat", resourceCulture);
            }
        }
    }
}
