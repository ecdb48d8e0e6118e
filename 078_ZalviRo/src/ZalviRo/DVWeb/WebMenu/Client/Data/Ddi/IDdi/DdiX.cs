/*
 * Exposes a web menu as a COM data-interface source, where menu entries appear as tables and
 * columns through catalog browsers built on a WMUConnection opened from the configured menu file.
 * connect stores the configuration name, loads Config, opens the connection and builds the
 * browsers. Most later calls first run reconnectIfNeeded, which rebuilds all of this when the
 * saved configuration no longer matches or the connection was dropped. firstData resolves an
 * object name to a menu entry, loads the referenced builder query, saves it as XML, and then
 * serves that XML as a single character column in 4000-character slices through describe, getData
 * and nextData. Table and column listings otherwise go through the base class readers.
 */
using System;
using System.Runtime.InteropServices;
using IDdiConfigurationDefinitionLib;
using DDIXLib;
using System.Data;
using System.IO;
using ZalviRo.RENRINO.Builder.Client;
using ZalviRo.DVWeb.WebMenu.Client.Catalog;
using ZalviRo.Data.Ddi.IDdi;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.dordelix.InteropServices;
using ZalviRo.dordelix.AssemblyResolver;
using ZalviRo.dordelix.Misc;
using ZalviRo.dordelix.Strings;
using ZalviRo.dordelix.Environment;
using ZalviRo.dordelix.Globalization;

namespace ZalviRo.DVWeb.WebMenu.Client.Data.Ddi.IDdi
{
    [ComVisible(true),
    Guid("7E6E3ECE-1B80-44b6-AA71-57656C55C83A"),
	ComDefaultInterface(typeof(DDIXLib.IDdi))]
    public class DdiX : DdiXImplHelper, DDIXLib.IDdi, IDisposable, IWMUConnectionProvider
    {
        private static AddPathIfNotPresent addVisionPathIfNotPresent = new AddPathIfNotPresent(ZalviRo.dordelix.Environment.Helper.GetEnvironmentVariable("D7VISION_PATH"));
        private static AddPathIfNotPresent addVisionPathIfNotPresent2 = new AddPathIfNotPresent(Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(DdiX)).Location), true);
        private static String myLocation = Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(DdiX)).Location);
        /// <summary>
        /// The resolver searches only the directory holding this assembly, for files matching
        /// zalviro.*.dll and dordelix.dll. Requested names are matched against the start strings
        /// without regard to case.
        /// </summary>
        private static CurrentDomainAssemblyResolver.SearchInfos[] searchInfos = new CurrentDomainAssemblyResolver.SearchInfos[]
        {
            new CurrentDomainAssemblyResolver.SearchInfos() { Path = myLocation, Mask = "zalviro.*.dll"  },
            new CurrentDomainAssemblyResolver.SearchInfos() { Path = myLocation, Mask = "dordelix.dll"  },
        };
        private static String[] assemblyStartStrings = new String[] { "zalviro.", "zalviro." };
        /// <summary>
        /// Held in a static field and not disposed anywhere in this class, so its AssemblyResolve
        /// handler stays registered on the current AppDomain.
        /// </summary>
        private static SimpleCurrentDomainAssemblyResolver assemblyResolver = new SimpleCurrentDomainAssemblyResolver(searchInfos, assemblyStartStrings);

        /// <summary>
        /// Groups the per-instance state so that disconnecting and disposing reset it in one place.
        /// The catalog objects are always rebuilt together by CreateNewCatalogBrowsers.
        /// </summary>
        private class Members : IDisposable
        {
            public BuilderProjectProvider builderProjectProvider;
            public MenuItemsHelper menuItemsHelper;
            public TablesBrowserFactory<ZalviRo.Data.Catalog.Generic.IOneTableDefinitionImplBase> tablesBrowserFactory;
            public ColumnsBrowserFactory<ZalviRo.Data.Catalog.Generic.IOneColumnDefinitionImplBase> columnsBrowserFactory;
            public bool quietMode;
            public String configurationName;
            public Config config;
            public WMUConnection conn;
            public DataTable schema;
            /// <summary>
            /// These fields hold the XML of the query loaded by firstData and the offset of the
            /// current 4000-character slice. firstDataRunning switches describe, getData,
            /// getFieldCount and nextData into serving that XML.
            /// </summary>
            public String currentXml;
            public Int32 pos;
            public Boolean firstDataRunning;
            /// <summary>
            /// Starts true, so getConnected reports true before any connect has run.
            /// </summary>
            public bool connected = true;

            public Members()
                : base()
            {
            }

            /// <summary>
            /// Both factories share one MenuItemsHelper and the same connection provider, so their
            /// browsers see the same menu.
            /// </summary>
            public void CreateNewCatalogBrowsers(IWMUConnectionProvider wmuConnectionProvider)
            {
                builderProjectProvider = new BuilderProjectProvider();
                menuItemsHelper = new MenuItemsHelper(wmuConnectionProvider, builderProjectProvider);
                tablesBrowserFactory = new TablesBrowserFactory<ZalviRo.Data.Catalog.Generic.IOneTableDefinitionImplBase>(wmuConnectionProvider, 0, menuItemsHelper);
                columnsBrowserFactory = new ColumnsBrowserFactory<ZalviRo.Data.Catalog.Generic.IOneColumnDefinitionImplBase>(wmuConnectionProvider, 0, menuItemsHelper);
            }

            /// <summary>
            /// Drops only the connection reference and leaves the catalog browsers in place.
            /// Because configurationName is kept, reconnectIfNeeded sees the null connection and
            /// reconnects on the next use. connected turns false only if a connection existed.
            /// </summary>
            public void Disconnect()
            {
                if (conn != null)
                {
                    conn = null;
                    connected = false;
                }
            }

            /// <summary>
            /// Releases the builder project provider and the menu helper first, then drops the
            /// connection.
            /// </summary>
            private void dispose(bool disposing)
            {
                ZalviRo.dordelix.Misc.Helper.TryDispose(builderProjectProvider);
                ZalviRo.dordelix.Misc.Helper.TryDispose(menuItemsHelper);
                Disconnect();
            }

            public virtual void Dispose()
            {
                dispose(true);
            }
        }

        Members m;

        public DdiX()
        {
            m = new Members();
        }

        /// <summary>
        /// A Config supplied here is kept by loadConfig on connect instead of being read from the
        /// ini file, until reconnectIfNeeded finds it no longer matches.
        /// </summary>
        public DdiX(Config config) : this()
        {
            m.config = config;
        }

        /// <summary>
        /// Each table the browser returns under path becomes one row holding its path and comment,
        /// in the standard DDI tables layout.
        /// </summary>
        protected override DataTable getTables(string path)
        {
            reconnectIfNeeded();
            DataTable result = ZalviRo.Data.Ddi.Common.Helper.CreateDdiTablesDataTable();
            foreach (var dr in m.tablesBrowserFactory.GetTablesBrowser().GetTables(path))
            {
                result.Rows.Add(new Object[] { dr.Path, dr.Comment });
            }
            return result;
        }

        protected override DataTable getColumns(string path)
        {
            reconnectIfNeeded();
            DataTable result = ZalviRo.Data.Ddi.Common.Helper.CreateDdiColumnsDataTable();
            var tb = m.tablesBrowserFactory.GetTablesBrowser();
            ZalviRo.Data.Catalog.Generic.IOneTableDefinition otd;
            // An unknown path (CatalogGenericLevelNotFound) yields an empty column table instead
            // of an error. Any other data exception propagates.
            try
            {
                otd = tb.DefinitionsCache.GetTableDefinition(path, tb);
            }
            catch(ZalviRo.Data.ZalviRoDataException cnde)
            {
                if(cnde.Type == ZalviRo.Data.ZalviRoDataExceptionEnum.CatalogGenericLevelNotFound)
                {
                    return result;
                }
                throw cnde;
            }
            foreach (var dr in m.columnsBrowserFactory.GetColumnsBrowser().GetColumns(otd))
            {
                // The DDI type code goes into the row twice, once narrowed to a byte in the first
                // column and once as an int. The SQL type name fills both the type-name column and
                // the extra column. Dec is parsed from its string form, so a value that does not
                // fit a short leaves dec at 0.
                int dt = (int)ZalviRo.Data.Ddi.Common.Helper.SqlDbType2DDIDataType(dr.DataType, false);
                byte name = (byte)dt;
                String extra = dr.DataType.ToString();
                short dec;
                Int16.TryParse(dr.Dec.ToString(), out dec);
                result.Rows.Add(new Object[] { name, dr.Len, dec, dr.Path, dr.Comment, dr.DataType.ToString(), dt, extra });
            }
            return result;
        }

        /// <summary>
        /// Creates the configuration UI from its ProgID and hands it the name, the parent window
        /// and the extra value. The editor's return value is discarded and null is returned.
        /// </summary>
        protected override object editConfiguration(string configurationName, IntPtr hwnd, object extra)
        {
            Type myType = System.Type.GetTypeFromProgID("ZalviRo.DVWeb.WebMenu.Client.Data.Ddi.IDdi.UI.DdiConfigurationX");
            if (null == myType)
            {
                throw new COMException("Progid not found: ZalviRo.DVWeb.WebMenu.Client.Data.Ddi.IDdi.UI.DdiConfigurationX");
            }
            IDdiConfiguration config = (IDdiConfiguration)Activator.CreateInstance(myType);
            config.EditConfiguration(configurationName, hwnd, extra);
            return null;
        }

        /// <summary>
        /// Does nothing before the first connect, since no configuration name is known yet.
        /// Otherwise, if the stored Config differs from what is saved under that name, or no
        /// connection is open, it clears config so loadConfig rereads it, then reconnects with
        /// empty credentials, which also rebuilds the catalog browsers.
        /// </summary>
        private void reconnectIfNeeded()
        {
            if(m.configurationName == null)
            {
                return;
            }
            if (!m.config.MatchesSavedConfig(m.configurationName) || m.conn == null)
            {
                m.config = null;
                loadConfig();
                connect(m.configurationName, String.Empty, String.Empty);
            }
        }

        private void loadConfig()
        {
            if (m.config == null)
            {
                m.config = new Config(m.configurationName);
            }
        }

        /// <summary>
        /// Leaves XML mode, so the field and data calls fall back to the base readers.
        /// </summary>
        protected override void abortIntegration()
        {
            m.firstDataRunning = false;
        }

#pragma warning disable 169
        protected override DataTable buildCurrentSelectSchema()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// User and Password are ignored, and the menu file from the configuration is the only
        /// connection input. Passing this to CreateNewCatalogBrowsers lets the browsers obtain the
        /// connection through GetWMUConnection.
        /// </summary>
        protected override void connect(string ConfigurationName, string User, string Password)
        {
            using (var seti = new SetResetCultureInfo())
            {
                m.configurationName = ConfigurationName;
                loadConfig();
                m.conn = new WMUConnection(m.config.MenuFile);
                m.CreateNewCatalogBrowsers(this);
                m.connected = true;
            }
        }

        protected override void disconnect()
        {
            m.Disconnect();
        }

        protected override int execDirect(string SQL)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Clears any previous XML mode before reconnecting and loading the new query. SQL must be
        /// an object name, as the capability flag in getConnectionInfos announces, not a statement.
        /// </summary>
        protected override bool firstData(String SQL)
        {
            this.abortIntegration();
            reconnectIfNeeded();
            return execute(SQL);
        }

        /// <summary>
        /// While XML is being served, every field is reported as a non-null 4000-character CHAR
        /// named xml, whatever nField is.
        /// </summary>
        protected override String describe( short nField, out Int32 Type, out Int32 Len, out short Dec, out Int32 Null)
        {
            if (m.firstDataRunning)
            {
                Type = (Int32)DDI_DataTypes.TYP_CHAR;
                Len = 4000;
                Dec = 0;
                Null = 0; // not nullable
                return "xml";
            }
            return base.describe(nField, out Type, out Len, out Dec, out Null);
        }

        protected override bool getConnected()
        {
            return m.connected;
        }

        /// <summary>
        /// Describes names of 2 to 100 levels separated by dots, with the double quote as
        /// identifier delimiter, under the MSSQL id.
        /// </summary>
        protected override DdiConnectionInfos getConnectionInfos()
        {
            DdiConnectionInfos result = new DdiConnectionInfos();
            result.DDIId = DdiConnectionInfos.DdiIds.MSSQL;
            result.MinLevel = 2;
            result.MaxLevel = 100;
            result.Separators = new char[result.MaxLevel];
            for (int i = 0; i < result.MaxLevel; i++) result.Separators[i] = '.';
            result.ParserRules.Delimiters = new char[] { '"' };
            result.ParserRules.Forms = new System.Collections.Generic.List<ZalviRo.Data.Ddi.Common.DdiSmallParserRules.OneForm>();
            result.ParserRules.FormsLevel = new System.Collections.Generic.List<int>();
            // Builds one parser form per level. Each form drops the trailing DONT_CARE of the
            // previous form, adds POINT (except on the first level) and then ID, and ends with
            // DONT_CARE again. Level 1 becomes ID DONT_CARE, level 2 becomes ID POINT ID
            // DONT_CARE, and level 3 becomes ID POINT ID POINT ID DONT_CARE.
            ZalviRo.Data.Ddi.Common.DdiSmallParserRules.OneForm oldForm = new ZalviRo.Data.Ddi.Common.DdiSmallParserRules.OneForm() { ZalviRo.Data.Ddi.Common.DdiSmallParserRules.SParserConst.SPARSER_TYPE_DONT_CARE };
            for (int i = 0; i < result.MaxLevel; i++)
            {
                result.ParserRules.FormsLevel.Add(i + 1);
                ZalviRo.Data.Ddi.Common.DdiSmallParserRules.OneForm newForm = new ZalviRo.Data.Ddi.Common.DdiSmallParserRules.OneForm(oldForm);
                newForm.RemoveAt(newForm.Count - 1);
                if (i != 0) newForm.Add(ZalviRo.Data.Ddi.Common.DdiSmallParserRules.SParserConst.SPARSER_TYPE_POINT);
                newForm.Add(ZalviRo.Data.Ddi.Common.DdiSmallParserRules.SParserConst.SPARSER_TYPE_ID);
                newForm.Add(ZalviRo.Data.Ddi.Common.DdiSmallParserRules.SParserConst.SPARSER_TYPE_DONT_CARE);
                result.ParserRules.Forms.Add(newForm);
                oldForm = newForm;
            }
            // Announces that firstData accepts only an object name, which execute then resolves as
            // a table path.
            result.Capabilities.summary |= ZalviRo.Data.Ddi.Common.CapabilitySource.Summary.CAPABLE_SPECIFIC;
            result.Capabilities.specific |= ZalviRo.Data.Ddi.Common.CapabilitySource.Specific.SPEC_FIRSTDATA_ONLY_ACCEPTS_OBJECT_NAME;
            result.DateLikeNum = true;
            return result;
        }

        /// <summary>
        /// In XML mode this returns the slice starting at pos, up to 4000 characters, regardless of
        /// Index. Otherwise the base reader's "\x01" value is returned as null, and with no reader
        /// running the result is null.
        /// </summary>
        protected override string getData(Int16 Index)
        {
            String result = null;
            if (m.firstDataRunning)
            {
                result = m.currentXml.SmartSubString(m.pos, 4000);
                return result;
            }
            if (base.hasColumnsOrTableDataReader())
            {
                result = base.getColumnOrTableData(Index);
            }
            if (result == "\x01")
            {
                return null;
            }
            return result;
        }

        /// <summary>
        /// A null value passes through as null. Any other value is parsed from the DDI standard
        /// date format.
        /// </summary>
        protected override DateTime? getDataAsDateTime(int index)
        {
            String getResult = getData((Int16)index);
            if (getResult == null) return null;
            return ZalviRo.Data.Ddi.Common.Helper.DdiStandardFormatToDateTime(getResult);
        }

        /// <summary>
        /// The XML is exposed as exactly one field.
        /// </summary>
        protected override Int16 getFieldCount()
        {
            if (m.firstDataRunning)
            {
                return 1;
            }
            else
            {
                return base.getFieldCount();
            }
        }
        /// <summary>
        /// If the base lookup fails, the result is reported as an empty string instead of an error.
        /// </summary>
        protected override String getSourceFunctions()
        {
            try
            {
                return base.getSourceFunctions();
            }
            catch (Exception)
            {
                return String.Empty;
            }
        }
        protected override String getTablesQuery(string path)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// In XML mode this advances pos by 4000 and reports whether a slice remains. For a
        /// 9000-character XML, pos goes 0 to 4000 (true), then 8000 (true), then 12000 (false), and
        /// an empty XML returns false at once. Otherwise it moves the base reader, leaves XML mode
        /// when the reader ends, and throws if no reader is running.
        /// </summary>
        protected override bool nextData()
        {
            Boolean result = false;
            if (m.firstDataRunning)
            {
                if (m.pos >= m.currentXml.Length) return false;
                m.pos += 4000;
                if (m.pos >= m.currentXml.Length) return false;
                return true;
            }
            if (base.hasColumnsOrTableDataReader())
            {
                result = base.nextColumnOrTable();
            }
            else
            {
                throw new Exception("no query running");
            }
            if (!result)
            {
                this.abortIntegration();
            }
            return result;
        }

        protected override void setQuietMode(bool bQuietMode)
        {
            m.quietMode = bQuietMode;
        }

        protected override string[] splitPath(string path)
        {
            throw new NotImplementedException();
        }
#pragma warning restore 169

        /// <summary>
        /// Looks up the table definition for the object name, takes its ID extra, and fetches the
        /// menu XML node with that ID. The node's filename and queryorreportname children name the
        /// builder project and the query. A missing child throws a NullReferenceException before
        /// currentXml changes.
        /// </summary>
        private bool execute(String sql)
        {
            var tb = m.tablesBrowserFactory.GetTablesBrowser();
            var cb = m.columnsBrowserFactory.GetColumnsBrowser();

            String ID = tb.DefinitionsCache.GetTableDefinition(sql, tb).Extra["ID"].ToString();
            var xmlNode = m.menuItemsHelper.GetXmlNode(ID);
            String filename = xmlNode.SelectSingleNode("filename").InnerText;
            String queryorreportname = xmlNode.SelectSingleNode("queryorreportname").InnerText;
            using (AutoReleaseComObjects arco = new AutoReleaseComObjects())
            {
                var project = m.builderProjectProvider.GetProject(filename);
                object query = project.GetQuery(queryorreportname);
                arco.Insert(0, query);
                String tempFileName = null;
                try
                {
                    // The query is saved through a temporary file, and the finally block deletes
                    // that file even when saving or reading fails.
                    tempFileName = Path.GetTempFileName();
                    project.SaveXML(query, tempFileName);
                    using (StreamReader sr = new StreamReader(tempFileName))
                    {
                        m.currentXml = sr.ReadToEnd();
                    }
                    m.pos = 0;
                }
                finally
                {
                    if (tempFileName != null)
                    {
                        File.Delete(tempFileName);
                    }
                }
            }
            // Set only after the XML has loaded, so a failure leaves XML mode off.
            m.firstDataRunning = true;
            return true;
        }

        void IDisposable.Dispose()
        {
            m.Dispose();
        }
        /// <summary>
        /// Serves the catalog browsers and reconnects first. It returns null only while no connect
        /// has stored a configuration name.
        /// </summary>
        public IWMUConnection GetWMUConnection()
        {
            reconnectIfNeeded();
            return m.conn;
        }
    }
}
