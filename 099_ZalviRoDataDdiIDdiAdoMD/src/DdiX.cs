/*
 * Exposes an ADOMD.NET connection to a COM host. connectInternal builds the AdomdConnection from a
 * named Config. It attaches an access token when one comes from a refresh token in the password or
 * from an interactive Power BI sign-in, or it impersonates a named Windows user. It then opens the
 * connection or hands it to a FormForWAM dialog over the host window. firstData runs the query as
 * a data reader or a cell set and rewrites its schema table into SqlDbType types and sizes, after
 * which nextData and getData walk the rows. getTables and getColumns browse the catalog, and all
 * state lives in the Members instance m.
 */
namespace ZalviRo.Data.Ddi.IDdi.AdoMD
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Data;
    using System.Linq;
    using System.Net;
    using System.Runtime.InteropServices;
    using System.Security.Principal;
    using global::Microsoft.AnalysisServices.AdomdClient;

    using ZalviRo.Core.Forms;
    using ZalviRo.Core.Win32;
    using ZalviRo.Core.Threading.Tasks;
    using ZalviRo.Data;
    using ZalviRo.Data.AdoMD;
    using ZalviRo.Data.Ddi.Common;
    using ZalviRo.Data.Ddi.IDdi.AdoMD.Cellsets;
    using ZalviRo.Data.Ddi.IDdi.AdoMD.Tabular;
    using ZalviRo.dordelix.AssemblyResolver;
    using ZalviRo.dordelix.Globalization;
    using ZalviRo.dordelix.Misc;
    using ZalviRo.dordelix.Security.Principal;
    using ZalviRo.dordelix.Strings;
    using ZalviRo.dordelix.Environment;
    using ZalviRo.OAuth2.Client;
    using ZalviRo.OAuth2.Client.Common;
    using ZalviRo.OAuth2.Client.TokensManager;

    using System.Threading.Tasks;

    [ComVisible(true), Guid("E6758560-E55F-4e42-9C72-663745AE7678"), ComDefaultInterface(typeof(DDIXLib.IDdi))]
    public partial class DdiX : DdiXImplHelper, DDIXLib.IDdi
    {
        /// <summary>
        /// Keeps the objects built in the static constructor referenced for as long as the type is
        /// loaded. The two AddPathIfNotPresent instances are given the D7VISION_PATH environment
        /// variable and the folder that holds this assembly.
        /// </summary>
        private static AddPathIfNotPresent addVisionPathIfNotPresent;
        private static AddPathIfNotPresent addVisionPathIfNotPresent2;
        private static ZalviRo.dordelix.AssemblyResolver.SimpleCurrentDomainAssemblyResolver assemblyResolver;
        /// <summary>
        /// Format string whose {0} placeholder receives the tenant id when connectInternal redeems
        /// a refresh token, which gives the per-tenant token endpoint.
        /// </summary>
        private static readonly string AzureTokenEndpoint;

        /// <summary>
        /// Runs once, before the first DdiX is created or any static member is used, so the paths
        /// and the assembly resolver are in place before any instance code runs.
        /// </summary>
        static DdiX()
        {
            addVisionPathIfNotPresent = new AddPathIfNotPresent(ZalviRo.dordelix.Environment.Helper.GetEnvironmentVariable("D7VISION_PATH"));
            addVisionPathIfNotPresent2 = new AddPathIfNotPresent(System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(DdiX)).Location), true);
            // The resolver looks in this assembly's own folder for
            // system.runtime.compilerservices.unsafe.dll and for files matching zalviro.*.dll. It
            // also receives the two lowercase name starts as its second argument, and its search
            // tracing is turned off.
            assemblyResolver = new ZalviRo.dordelix.AssemblyResolver.SimpleCurrentDomainAssemblyResolver(
                    new ZalviRo.dordelix.AssemblyResolver.CurrentDomainAssemblyResolver.SearchInfos[] { 
                        new ZalviRo.dordelix.AssemblyResolver.CurrentDomainAssemblyResolver.SearchInfos() { Path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(DdiX)).Location), Mask = "system.runtime.compilerservices.unsafe.dll" },
                        new ZalviRo.dordelix.AssemblyResolver.CurrentDomainAssemblyResolver.SearchInfos() { Path = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetAssembly(typeof(DdiX)).Location), Mask = "zalviro.*.dll" }
                    },
                    new string[] { "zalviro.", "system.runtime.compilerservices.unsafe" })
            { TraceSearchedAssemblies = false };

            AzureTokenEndpoint = "https://login.microsoftonline.com/{0}/oauth2/v2.0/token";

            // Assigning the value, rather than OR-ing it in, replaces the process-wide protocol
            // set, so from here on HTTP stacks that honour ServicePointManager in this process
            // offer only TLS 1.2.
            System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        }

        /// <summary>
        /// Single holder of this instance's connection, query, credential and token state. Every
        /// method here reads or writes it, and connectInternal, abortIntegration and disconnect are
        /// where its members are replaced or released.
        /// </summary>
        private Members m = new Members();
        /// <summary>
        /// Marks a password that carries a refresh token. connectInternal lowercases the password
        /// before the test, so 'RT:' and 'rt:' both match, and the text after the prefix, trimmed,
        /// is the token.
        /// </summary>
        private static readonly string RefreshTokenPrefix = "rt:";

        /// <summary>
        /// Releases the previous query's schema table, reader and command in that order, closing
        /// the reader before disposing it; the connection stays open. firstData calls this first,
        /// so a new command never shares the connection with an older reader. Each member is
        /// nulled, so a second call does nothing.
        /// </summary>
        protected override void abortIntegration()
        {
            if (m.schema != null)
            {
                m.schema.Dispose();
                m.schema = null;
            }
            if (m.adr != null)
            {
                m.adr.Close();
                m.adr.Dispose();
                m.adr = null;
            }

            if (m.cmd != null)
            {
                m.cmd.Dispose();
                m.cmd = null;
            }
        }

        /// <summary>
        /// Returns the schema table that firstData built and rewrote; it is null before the first
        /// query and after abortIntegration.
        /// </summary>
        protected override DataTable buildCurrentSelectSchema()
        {
            return m.schema;
        }

        /// <summary>
        /// reconnectIfNeeded calls this override with the saved configuration name and credentials,
        /// so every connection, first or repeated, goes through connectInternal.
        /// </summary>
        protected override void connect(string ConfigurationName, string User, string Password)
        {
            connectInternal(ConfigurationName, User, Password);
        }

        /// <summary>
        /// Stores the configuration name and credentials in m before anything can fail, so a later
        /// reconnectIfNeeded can replay them. loadConfig only loads when m.config is null, which is
        /// why a reconnect clears it first to read a fresh Config.
        /// </summary>
        private void connectInternal(string ConfigurationName, string User, string Password)
        {
            using (new SetResetCultureInfo())
            {
                try
                {
                    m.configurationName = ConfigurationName;
                    m.user = User;
                    m.pass = Password;
                    loadConfig();

                    // The parser reads the DataSource part of the configured string. Power BI mode
                    // is matched ignoring case and surrounding spaces, and it later makes
                    // getColumns read table columns by query instead of through dimensions.
                    AdomdConnectionStringParser connectionParts = new AdomdConnectionStringParser(m.config.ConnectionString);
                    m.powerBIMode = (connectionParts.DataSource != null && // may be for instance an OLAP server without a specific data source
                        connectionParts.DataSource.Trim().ToLower().StartsWith("powerbi://"));

                    string sConnectionString = m.config.ConnectionString;

                    if (m.quietMode)
                        sConnectionString = "Prompt=4;" + sConnectionString;


                    // Only the refresh-token branch sets m.tokenData again. Clearing it here stops
                    // reconnectIfNeeded from checking the expiry of a token left by an earlier
                    // connection.
                    m.tokenData = null;
                    TokenData pbiTokenData = null;
                    // The branches are tried in order. A refresh-token password comes first. Next,
                    // in Power BI mode with LetTheSystemManageAuthentication off and both user and
                    // password blank, an interactive sign-in runs. Last, any non-blank user is
                    // impersonated. When no branch yields token data, pbiTokenData stays null and
                    // the FormForWAM dialog path below is taken.
                    if (Password.ToLower().StartsWith(DdiX.RefreshTokenPrefix))
                    {
                        var rt = Password.SmartSubString(DdiX.RefreshTokenPrefix.Length).Trim();
                        // A blank TenantId falls back to 'common', and that same tenant is put
                        // into the endpoint on the next line; the client id and secret come from
                        // the configuration.
                        pbiTokenData = new TokenData { RefreshToken = rt, TenantId = string.IsNullOrWhiteSpace(m.config.TenantId) ? "common" : m.config.TenantId, ClientId = m.config.ClientId, ClientSecret = m.config.ClientSecret };
                        pbiTokenData.TokenEndpoint = String.Format(AzureTokenEndpoint, pbiTokenData.TenantId);

                        TokenManager tokenManager = new AzureTokenManager();

                        var alwaysRetryWithTheClientSecret = m.config.AlwaysRetryWithTheClientSecret;
                        var proxy = m.config.WebProxyEnabled ? m.config.WebProxy : null;

                        // Runs the asynchronous exchange from this synchronous method and replaces
                        // pbiTokenData with the result. Its AccessToken and ExpirationTimeOffset
                        // are given to the connection below. The proxy is null when the
                        // configuration disables it.
                        pbiTokenData = TasksUtilities.RunTaskFromSynchronousMethod(pbiTokenData, proxy, alwaysRetryWithTheClientSecret, (td, prx, retry) => tokenManager.GetNewAccessTokenFromRefreshToken(td, proxy, alwaysRetryWithTheClientSecret));

                        // Kept so reconnectIfNeeded can compare ExpirationTime with the clock and
                        // reconnect 30 seconds before the token runs out.
                        m.tokenData = pbiTokenData;
                    }
                    else if (m.powerBIMode && !m.config.LetTheSystemManageAuthentication && string.IsNullOrWhiteSpace(User) && string.IsNullOrWhiteSpace(Password))
                    {
                        // The interactive result is not stored in m.tokenData, so its expiry never
                        // triggers reconnectIfNeeded; only a changed configuration does.
                        pbiTokenData = TasksUtilities.RunTaskFromSynchronousMethod(() => OAuth2GenerateTokenData());
                    }
                    else if (!string.IsNullOrWhiteSpace(User))
                    {
                        // Impersonation starts here and lasts only until RevertToSelf in the
                        // finally block. It therefore covers creating and opening the connection
                        // below, not later queries.
                        Impersonate(User, Password);
                    }

                    m.conn = new AdomdConnection(sConnectionString);

                    if (pbiTokenData != null)
                    {
                        // The token is attached before either Open or the dialog receives the
                        // connection.
                        m.conn.AccessToken = new AccessToken(pbiTokenData.AccessToken, pbiTokenData.ExpirationTimeOffset);
                    }

                    // The dialog path runs when there is no token. It also runs for a token when
                    // AlwaysUseFormForWAM is set and the process is interactive. In a
                    // non-interactive process a token connection is always opened directly.
                    if (pbiTokenData == null || (m.config.AlwaysUseFormForWAM && Environment.UserInteractive))
                    {
                        Win32Window win32Window = new Win32Window(m._hwnd);

                        // FormForWAM receives the connection itself; this method does not call
                        // Open on this path, and it reads the dialog's Exception only after the
                        // modal forms have closed.
                        FormForWAM dlgFormForWAM = new FormForWAM(m.conn);
                        Exception FormForWAMException = null;
                        try
                        {
                            // The callback passed in shows FormForWAM modally and copies its
                            // Exception into FormForWAMException, instead of letting the failure
                            // be thrown across the forms.
                            CreateInvisibleFormOverHwnd(dlgFormForWAM, m._hwnd, (obj) =>
                            {
                                dlgFormForWAM.ShowDialog();
                                FormForWAMException = dlgFormForWAM.Exception;
                                return null;
                            });
                        }
                        catch (Exception)
                        {
                            throw;
                        }

                        // Rethrowing here makes a dialog failure reach the caller the same way an
                        // Open failure does, so the catch below resets m.connected and the finally
                        // reverts impersonation.
                        if (FormForWAMException != null)
                        {
                            throw FormForWAMException;
                        }
                    }
                    else
                    {
                        m.conn.Open();
                    }

                    // Set only after Open or the dialog completed without error; any exception
                    // sets it back to false and is rethrown unchanged.
                    m.connected = true;
                }
                catch (Exception)
                {
                    m.connected = false;
                    throw;
                }
                finally
                {
                    // Runs on success and failure alike, ending any impersonation that Impersonate
                    // started above.
                    RevertToSelf();
                }
            }
        }

        /// <summary>
        /// Runs an interactive native-app authorization against the configured tenant and client
        /// with the Power BI scopes, and returns the resulting token data. It first loads the
        /// configuration named by m.configurationName if none is loaded yet. The proxy is an empty
        /// string when the configuration disables it, and the last argument enables WebView2 unless
        /// DisableWebView2 is set.
        /// </summary>
        private async Task<TokenData> OAuth2GenerateTokenData()
        {
            this.loadConfig();

            TokenManager tokenManager = new AzureTokenManager();

            var tokenDataKeyInTokenDataMap = Guid.Empty.ToString("N");

            var tokenData = await tokenManager.AuthorizeNativeApp(
                this.m.config.TenantId,
                tokenDataKeyInTokenDataMap,
                AzureTokenManager.AzureTokenEndpoint,
                this.m.config.ClientId,
                this.m.config.ClientSecret,
                this.m.config.WebProxyEnabled ? this.m.config.WebProxy : String.Empty,
                AzureTokenManager.AzureAuthorizeEndpoint,
                AzureTokenManager.PowerBIScopes,
                null, // resource
                null, // TokenDataKeyInTheDictionary
                !this.m.config.DisableWebView2);

            var xx = tokenManager.TokenDataMap[tokenDataKeyInTokenDataMap];
            return tokenData;
        }

        /// <summary>
        /// Shows an InvisibleFormOverExistingWindow modally over hwnd, passing it the dialog and
        /// the callback; the caller reads what the callback captured only after ShowDialog returns.
        /// </summary>
        private void CreateInvisibleFormOverHwnd(IInvisibleFormClient dlg, IntPtr hwnd, Func<object, object> whatToDoWhenShown)
        {
            Win32Window win32Window = new Win32Window(m._hwnd);

            InvisibleFormOverExistingWindow form = new InvisibleFormOverExistingWindow(dlg, hwnd, whatToDoWhenShown);
            form.ShowDialog();
        }
        /// <summary>
        /// Releases the connection and its token data but leaves m.connected as it is; getConnected
        /// also requires m.conn, so it reports false afterwards. The finally undoes any
        /// impersonation even if Dispose throws.
        /// </summary>
        protected override void disconnect()
        {
            try
            {
                if (m.conn != null)
                {
                    m.conn.Dispose();
                    m.conn = null;
                    m.tokenData = null;
                }
            }
            finally
            {
                RevertToSelf();
            }
        }

        protected override int execDirect(string SQL)
        {
            throw new NotImplementedException();
        }

        private bool GetDatasetColumns()
        {
            AdomdConnection connection = this.m.conn;
            {
                var restrictions = new AdomdRestrictionCollection();
                restrictions.Add("CATALOG_NAME", connection.Database);
                var ds = connection.GetSchemaDataSet("DISCOVER_CSDL_METADATA", restrictions);

                var xmlTextReader = new System.Xml.XmlTextReader(new System.IO.StringReader(ds.Tables[0].Rows[0]["Metadata"].ToString()));
                xmlTextReader.DtdProcessing = System.Xml.DtdProcessing.Prohibit;
                using (System.Xml.XmlReader xmlReader = xmlTextReader)
                {
                    Tools tools = new Tools();
                    var tables = tools.GetTables(xmlReader);
                }

                var tableRows = ds.Tables[0].Rows;

                throw new Exception("stop");
            }
        }

        /// <summary>
        /// Runs one query and leaves its reader positioned on the first row, returning whether that
        /// row exists. Two prefixes steer it: 'columns ' goes to GetDatasetColumns, and 'schema '
        /// runs the rest of the text but exposes the schema table's rows as the result. Each schema
        /// row is then rewritten so that ProviderType holds a SqlDbType and ColumnSize a usable
        /// size.
        /// </summary>
        protected override bool firstData(string SQL)
        {
            abortIntegration(); // Needed to implement ping (1945842)
            using (new SetResetCultureInfo())
            {
                // Reconnects first when the configuration changed or a refresh-token access token
                // is within 30 seconds of expiry, so the command below is built on a live m.conn.
                reconnectIfNeeded();

                if (m.config.TraceMDX)
                {
                    ZalviRo.dordelix.Misc.Helper.OutputDebugString(SQL + System.Environment.NewLine);
                }

                // Matching is case-sensitive and needs the trailing space, so 'Columns x', or
                // 'columns' alone, runs as an ordinary query.
                if (SQL.StartsWith("columns "))
                {
                    SQL = SQL.Substring("columns ".Length);
                    return GetDatasetColumns();
                }

                // Example: 'schema SELECT ...' executes 'SELECT ...', and the rows then returned
                // describe its columns rather than holding its data.
                bool schemaNeedsRefining = SQL.StartsWith("schema ");
                if (schemaNeedsRefining)
                {
                    SQL = SQL.Substring("schema ".Length);
                }

                m.cmd = new AdomdCommand(SQL, m.conn);
                // UseExecuteReader always takes the reader path and UseExecuteCellSet always takes
                // the cell set. Any other mode uses a cell set only when the query text contains
                // Formatted_Value in any case, for example a query asking for FORMATTED_VALUE as a
                // cell property.
                bool bUseCellSet = m.config.MdxQueryExecutionMode != MdxQueryExecutionMode.UseExecuteReader && (m.config.MdxQueryExecutionMode == MdxQueryExecutionMode.UseExecuteCellSet || SQL.Contains("Formatted_Value", StringComparison.OrdinalIgnoreCase));
                if (bUseCellSet)
                {
                    CellSet cellSet = m.cmd.ExecuteCellSet();
                    // CellSetDataReader wraps the cell set as an IDataReader, so the code after
                    // this treats both paths alike through m.adr.
                    m.adr = new CellSetDataReader(cellSet);
                }
                else
                {
                    m.adr = m.cmd.ExecuteReader();
                }

                m.schema = m.adr.GetSchemaTable();
                // The schema table becomes the data: a reader over its rows replaces m.adr, and
                // m.schema becomes that reader's own schema. The first reader is disposed only
                // after the swap, so m.adr never points at a disposed reader.
                if (schemaNeedsRefining)
                {
                    IDataReader dr = m.adr;
                    m.adr = m.schema.CreateDataReader();
                    m.schema = m.adr.GetSchemaTable();
                    dr.Dispose();
                }

                // getFieldCount reads m.schema.Rows.Count, so the loop visits every schema row,
                // one per result column.
                for (int i = 0; i < this.getFieldCount(); i++)
                {
                    DataRow row = m.schema.Rows[i];
                    object providerType = row["ProviderType"];
                    object columnSize = row["ColumnSize"];
                    object numericScale = row["NumericScale"];

                    long actualColumnSize;
                    if (columnSize != null && columnSize != DBNull.Value)
                    {
                        // Prefixing '0' lets an empty value parse as 0 and keeps numbers intact:
                        // '40' parses as '040', which is 40, while '-5' becomes '0-5', fails, and
                        // also yields 0.
                        if (!long.TryParse("0" + columnSize.ToString(), out actualColumnSize))
                        {
                            actualColumnSize = 0;
                        }
                    }
                    else
                    {
                        actualColumnSize = 0;
                    }

                    long actualNumericScale;
                    if (numericScale != null)
                    {
                        // Same parse as ColumnSize, so a missing, empty, negative or non-numeric
                        // scale counts as 0.
                        if (!long.TryParse("0" + numericScale.ToString(), out actualNumericScale))
                        {
                            actualNumericScale = 0;
                        }
                    }
                    else
                    {
                        actualNumericScale = 0;
                    }

                    // Rows whose type or size is DBNull keep the provider's values untouched; all
                    // other rows are rewritten.
                    if (providerType != DBNull.Value && columnSize != DBNull.Value)
                    {
                        // Only the reader path is affected; object-typed columns are reported as
                        // 15-wide floats and skip the type conversion below.
                        if (!bUseCellSet && (providerType == typeof(object) && m.config.TreatObjectDataAsFloat))
                        {
                            row["ProviderType"] = SqlDbType.Float;
                            row["ColumnSize"] = 15;
                            continue;
                        }
                        // Converter maps the CLR type in ProviderType first to a SqlType and then
                        // to a SqlDbType, with SqlString and VarChar passed as the second
                        // arguments. From here on, ProviderType holds that SqlDbType instead of a
                        // Type.
                        SqlDbType sqlDbType = Converter.SqlTypeToSqlDbType(Converter.SystemTypeToSqlType((Type)providerType, typeof(System.Data.SqlTypes.SqlString)), SqlDbType.VarChar);

                        row["ProviderType"] = sqlDbType;
                        // The provider's size is kept, or 250 when it gave none; each case below
                        // overrides it with a fixed size, or with a fallback when the provider gave no size.
                        row["ColumnSize"] = actualColumnSize != 0 ? actualColumnSize : 250;
                        // Fixed-width types get a fixed size whatever the provider said, for
                        // example Int becomes 4 and BigInt becomes 8. Variable types keep a
                        // non-zero provider size and otherwise take the fallback of their case;
                        // for example, Xml with size 0 becomes 32000 instead of the 250 set above.
                        switch (sqlDbType)
                        {
                            // Image keeps the value set above: the provider's size, or 250 when it
                            // gave none.
                            case SqlDbType.Image:
                                break;
                            case SqlDbType.BigInt:
                                row["ColumnSize"] = 8;
                                break;
                            case SqlDbType.VarBinary:
                            case SqlDbType.Binary:
                                if (actualColumnSize == 0)
                                {
                                    row["ColumnSize"] = 8000;
                                }
                                break;
                            case SqlDbType.Bit:
                            case SqlDbType.TinyInt:
                                row["ColumnSize"] = 1;
                                break;
                            case SqlDbType.Date:
                                row["ColumnSize"] = 3;
                                break;
                            case SqlDbType.DateTime:
                            case SqlDbType.SmallDateTime:
                            case SqlDbType.Timestamp:
                            case SqlDbType.DateTime2:
                                row["ColumnSize"] = 8;
                                break;
                            case SqlDbType.DateTimeOffset:
                                row["ColumnSize"] = 10;
                                break;
                            // Example: a decimal column with size 0 and a DBNull scale ends up
                            // with size 10 and scale 2. A scale of 0 that the provider did give is
                            // kept, since only null or DBNull is replaced.
                            case SqlDbType.Decimal:
                                if (actualColumnSize == 0)
                                {
                                    row["ColumnSize"] = 10;
                                }
                                if (numericScale == null || numericScale == DBNull.Value)
                                {
                                    row["NumericScale"] = 2;
                                }
                                break;
                            case SqlDbType.Float:
                            case SqlDbType.Money:
                            case SqlDbType.Real:
                            case SqlDbType.SmallMoney:
                                if (actualColumnSize == 0)
                                {
                                    row["ColumnSize"] = 8;
                                }
                                break;
                            case SqlDbType.Int:
                                row["ColumnSize"] = 4;
                                break;
                            // Text and NText with no provider size get -1 instead of the 250 set
                            // above.
                            case SqlDbType.Text:
                            case SqlDbType.NText:
                                if (actualColumnSize == 0)
                                {
                                    row["ColumnSize"] = -1;
                                }
                                break;
                            case SqlDbType.UniqueIdentifier:
                                if (actualColumnSize == 0)
                                {
                                    row["ColumnSize"] = 16;
                                }
                                break;
                            case SqlDbType.SmallInt:
                                row["ColumnSize"] = 2;
                                break;
                            case SqlDbType.Variant:
                                if (actualColumnSize == 0)
                                {
                                    row["ColumnSize"] = 8000;
                                }
                                break;
                            case SqlDbType.Xml:
                                if (actualColumnSize == 0)
                                {
                                    row["ColumnSize"] = 32000;
                                }
                                break;
                            case SqlDbType.Time:
                                row["ColumnSize"] = 5;
                                break;
                            default: // char, varchar, ...
                                if (actualColumnSize == 0)
                                {
                                    row["ColumnSize"] = 250;
                                }
                                break;
                        }
                    }
                }

                // updateCurrentSelectSchema runs only after every row is rewritten, so it sees
                // SqlDbType values. The first Read then positions the reader on row one and
                // reports whether any row came back.
                updateCurrentSelectSchema();
                return m.adr.Read();
            }
        }

        /// <summary>
        /// True only while the last connect succeeded and disconnect has not released the
        /// connection since.
        /// </summary>
        protected override bool getConnected()
        {
            return m.connected && m.conn != null;
        }

        /// <summary>
        /// Describes the path syntax to the host: 1 to 100 levels separated by '.', with '"' as the
        /// delimiter. Each level's parser form is the previous one minus its trailing I, plus DOT
        /// (except at level 1), DELVAR and I. So level 1 is DELVAR I, level 2 is DELVAR DOT DELVAR
        /// I, and level 3 adds DOT DELVAR once more before I. Session functions are removed from
        /// the capabilities, while ExecDirect and embedded HTML are added.
        /// </summary>
        protected override DdiConnectionInfos getConnectionInfos()
        {
            DdiConnectionInfos infos = new DdiConnectionInfos();
            infos.DDIId = DdiConnectionInfos.DdiIds.ADOMD;
            infos.MinLevel = 1;
            infos.MaxLevel = 100;
            infos.Separators = new char[infos.MaxLevel];
            for (int i = 0; i < infos.MaxLevel; i++)
            {
                infos.Separators[i] = '.';
            }
            infos.ParserRules.Delimiters = new char[] { '"' };
            infos.ParserRules.Forms = new List<DdiSmallParserRules.OneForm>();
            infos.ParserRules.FormsLevel = new List<int>();
            DdiSmallParserRules.OneForm prev = new DdiSmallParserRules.OneForm { DdiSmallParserRules.SParserConst.I };
            for (int i = 0; i < infos.MaxLevel; i++)
            {
                infos.ParserRules.FormsLevel.Add(i + 1);
                DdiSmallParserRules.OneForm t = new DdiSmallParserRules.OneForm(prev);
                t.RemoveAt(t.Count - 1);
                if (i != 0)
                {
                    t.Add(DdiSmallParserRules.SParserConst.DOT);
                }

                t.Add(DdiSmallParserRules.SParserConst.DELVAR);
                t.Add(DdiSmallParserRules.SParserConst.I);
                infos.ParserRules.Forms.Add(t);
                prev = t;
            }
            infos.Capabilities.set_ops = infos.Capabilities.set_ops & ~CapabilitySource.Set_ops.CAP_FN_SESSION;
            infos.Capabilities.set_ops = infos.Capabilities.set_ops | CapabilitySource.Set_ops.CAP_FN_EXECDIRECT;
            infos.Capabilities.specific = infos.Capabilities.specific | CapabilitySource.Specific.CAP_SP_EMBEDDED_HTML;
            return infos;
        }

        /// <summary>
        /// Index is 1-based. Columns or table results, as reported by hasColumnsOrTableDataReader,
        /// are read through getColumnOrTableData. Otherwise the current row's value is converted to
        /// text inside the SetResetCultureInfo scope. A null value gives null, while DBNull.Value
        /// gives an empty string, since that is what DBNull.ToString returns.
        /// </summary>
        protected override string getData(short Index)
        {
            using (new SetResetCultureInfo())
            {
                // Tabular (columns query) ?
                if (hasColumnsOrTableDataReader())
                {
                    return getColumnOrTableData(Index);
                }

                object value = m.adr[Index - 1];

                if (value == null)
                {
                    return null;
                }

                return value.ToString();
            }
        }

        /// <summary>
        /// Also 1-based; it reads the current row of m.adr directly, without the columns or table
        /// branch that getData checks.
        /// </summary>
        protected override Nullable<DateTime> getDataAsDateTime(int index)
        {
            return (DateTime)m.adr[index - 1];
        }
        /// <summary>
        /// Counts rows of the schema table, one per column; after a 'schema ' query it counts the
        /// columns of the schema table itself.
        /// </summary>
        protected override short getFieldCount()
        {
            return (short)m.schema.Rows.Count;
        }

        protected override string getSourceFunctions()
        {
            return "";
        }

        /// <summary>
        /// Advances the same source that getData reads, either the columns or table result when one
        /// is active or m.adr otherwise; false means there are no more rows.
        /// </summary>
        protected override bool nextData()
        {
            using (new SetResetCultureInfo())
            {
                // Tabular
                if (hasColumnsOrTableDataReader())
                {
                    return nextColumnOrTable();
                }

                return m.adr.Read();
            }
        }

        protected override string getTablesQuery(string path)
        {
            return null;
        }

        /// <summary>
        /// Lists catalog entries for a path. A blank path is treated as '*', and a wildcard in any
        /// part lowers the level by one. Level 0 lists the cubes. Level 1 lists the dimensions of
        /// the cube named by the first part, as "cube"."dimension" paths. Any other level returns
        /// an empty table. When the catalog is disabled, NotImplementedException is raised after
        /// the reconnect check.
        /// </summary>
        protected override DataTable getTables(string path)
        {
            reconnectIfNeeded();

            if (!m.config.EnableCatalog)
            {
                throw new NotImplementedException();
            }

            DataTable dt = ZalviRo.Data.Ddi.Common.Helper.CreateDdiTablesDataTable();

            path = path.Trim();
            if ("" == path)
            {
                path = "*";
            }

            int level = getTableNameLevel(path);
            string[] parts = splitPath(path).RemoveDelimiterIfNeeded();

            // The loop stops at the first part with wildcards, so several wildcard parts still
            // lower the level by only one.
            for (int i = 0; i < parts.Count(); ++i)
            {
                if (parts[i].ContainsWildCards())
                {
                    --level;
                    break;
                }
            }
            switch (level)
            {
                case 0: // Just the cubes
                    foreach (global::Microsoft.AnalysisServices.AdomdClient.CubeDef cube in m.conn.Cubes)
                    {
                        // Cubes whose names start with '$' are left out; the others are returned
                        // in double-quote delimiters along with their description.
                        if (!cube.Name.StartsWith("$"))
                            dt.Rows.Add(new object[]
                        {
                            cube.Name.AddDelimiter('"'),
                            cube.Description
                        });
                    }
                    break;
                case 1: // The cubes + dimensions
                    // parts[0] has had its delimiters removed, so it is the cube's plain name when
                    // looked up in the collection.
                    foreach (global::Microsoft.AnalysisServices.AdomdClient.Dimension dimension in m.conn.Cubes[parts[0]].Dimensions)
                    {
                        dt.Rows.Add(new object[]
                        {
                            ZalviRo.Data.Helper.BuildPath(parts[0].AddDelimiter('"'), dimension.Name.AddDelimiter('"'), '.'),
                            dimension.Description
                        });
                    }
                    break;
            }

            return dt;
        }

        /// <summary>
        /// Adds one row per hierarchy, each typed as DDI text, varchar of length 255 with scale 0;
        /// the description column joins UniqueName and Description with '; '. Values are added by
        /// position, so their order has to follow the columns of the table from
        /// CreateDdiColumnsDataTable.
        /// </summary>
        private void putHierarchy(DataTable dt, HierarchyCollection hierarchies)
        {
            foreach (Hierarchy hierarchy in hierarchies)
            {
                int ddiType = ((int)DdiType.DDI_TEXT);
                byte nDataType = (byte)ddiType;
                string nativeType = "varchar";
                int nLength = 255;
                short nScale = 0;

                dt.Rows.Add(new object[]
                {
                        nDataType,
                        nLength,
                        nScale,
                        hierarchy.Name,
                        hierarchy.UniqueName + "; " + hierarchy.Description,
                        nativeType,
                        ddiType,
                        nativeType
                });
            }
        }

        /// <summary>
        /// Finds a tabular table's columns by running a DAX query that returns at most one row,
        /// then describing each result column. The path's second part, without delimiters, is the
        /// table name, so the path needs at least two parts. Single quotes are doubled, so Year's
        /// End becomes 'Year''s End'. Going through firstData replaces m.cmd, m.adr and m.schema,
        /// releasing any result the host was reading.
        /// </summary>
        private void readColumns(DataTable dt, string path)
        {
            string tableName = ZalviRo.Data.Helper.SplitPath(path, '.', '"')[1].RemoveDelimiter();

            var sql = @"

evaluate 
topn
(
    1, 
	'" + tableName.Replace("'", "''") + @"'
)";

            firstData(sql);


            short sIdx;
            int ddiType = 0;
            int nScale = 0;
            short nLength = 0;
            int ddiDataType = 0;
            // describe takes 1-based indexes, hence sIdx + 1; every column is reported with the
            // varchar native type and an empty description.
            for (sIdx = 0; sIdx < m.schema.Rows.Count; ++sIdx)
            {
                string szColumnName = describe(sIdx + 1, out ddiType, out nScale, out nLength, out ddiDataType);

                int nDataType = ddiType;
                string nativeType = "varchar";
                dt.Rows.Add(new object[]
                {
                        (byte)ddiType,
                        nScale,
                        nLength,
                        szColumnName,
                        string.Empty,
                        ddiType.ToString(),
                        nDataType, // ddi type
                        nativeType
                });
            }
        }

        /// <summary>
        /// Lists columns for a path, gated first by EnableColumns and then, after the reconnect
        /// check, by EnableCatalog. Level 1 returns the cube's measures as doubles with their own
        /// precision and scale. Level 2 returns the table's columns read by query in Power BI mode,
        /// and otherwise the hierarchies of the named dimension. Any other level returns an empty
        /// table.
        /// </summary>
        protected override DataTable getColumns(string path)
        {
            if (!m.config.EnableColumns)
            {
                throw new NotImplementedException();
            }

            Kernel.OutputDebugString("reconnectIfNeeded");
            reconnectIfNeeded();
            if (!m.config.EnableCatalog)
            {
                throw new NotImplementedException();
            }

            DataTable dt = ZalviRo.Data.Ddi.Common.Helper.CreateDdiColumnsDataTable();

            int level = getTableNameLevel(path);
            string[] parts = splitPath(path).RemoveDelimiterIfNeeded();
            switch (level)
            {
                case 1:
                    Kernel.OutputDebugString("1");
                    global::Microsoft.AnalysisServices.AdomdClient.CubeDef cube = this.m.conn.Cubes[parts[0]];
                    Kernel.OutputDebugString("2");
                    foreach (global::Microsoft.AnalysisServices.AdomdClient.Measure measure in cube.Measures)
                    {
                        Kernel.OutputDebugString("3");
                        int ddiType = ((int)DdiType.DDI_DOUBLE);
                        byte nDataType = (byte)ddiType;
                        int precision = measure.NumericPrecision;
                        short scale = measure.NumericScale;
                        string nativeType = "double";

                        dt.Rows.Add(new object[]
                        {
                        nDataType,
                        precision,
                        scale,
                        measure.Name,
                        measure.UniqueName + "; " + measure.Description,
                        nativeType,
                        ddiType,
                        nativeType
                        });
                    }
                    break;
                case 2:
                    if (this.m.powerBIMode)
                    {
                        readColumns(dt, path);
                    }
                    else
                    {
                        global::Microsoft.AnalysisServices.AdomdClient.Dimension dimension = this.m.conn.Cubes[parts[0]].Dimensions[parts[1]];
                        putHierarchy(dt, dimension.Hierarchies);
                    }
                    break;
            }
            Kernel.OutputDebugString("done");
            return dt;
        }

        /// <summary>
        /// The flag is only read when connectInternal builds the connection string, so it affects
        /// the next connect, not an already open connection.
        /// </summary>
        protected override void setQuietMode(bool bQuietMode)
        {
            m.quietMode = bQuietMode;
        }

        /// <summary>
        /// Uses the same '.' separator and '"' delimiter that getConnectionInfos announces, so
        /// paths the host builds split back into their cube, dimension or table parts.
        /// </summary>
        protected override string[] splitPath(string path)
        {
            return ZalviRo.Data.Helper.SplitPath(path, '.', '"');
        }

        /// <summary>
        /// Creates the configuration editor through its COM ProgID at run time and lets it edit the
        /// named configuration over hwnd. A missing registration raises COMException, and the
        /// method always returns null.
        /// </summary>
        protected override object editConfiguration(string configurationName, IntPtr hwnd, object extra)
        {
            Type t = Type.GetTypeFromProgID("ZalviRo.Data.Ddi.IDdi.AdoMD.UI.DdiConfigurationX");
            if (null == t)
            {
                throw new COMException("Progid not found: ZalviRo.Data.Ddi.IDdi.AdoMD.UI.DdiConfigurationX");
            }

            IDdiConfigurationDefinitionLib.IDdiConfiguration dlg = (IDdiConfigurationDefinitionLib.IDdiConfiguration)Activator.CreateInstance(t);
            dlg.EditConfiguration(configurationName, hwnd, extra);
            return null;
        }

        /// <summary>
        /// The OAuth2 info item returns the string made by the last create-refresh-token setInfo
        /// call, or null if there was none; every other item goes to the base class.
        /// </summary>
        protected override object getInfo(short Info, uint dwReserved)
        {
            switch ((GetInfoEnum)Info)
            {
                case (GetInfoEnum)DDIXLib.DdiGetInfoDdix.DDIX_OAUTH2_TABMODELERCONNECTION_REFRESHTOKEN:
                    return m.lastOAuth2AuthenticationUserTABRefreshToken;
                default:
                    return base.getInfo(Info, dwReserved);
            }
        }

        /// <summary>
        /// Parsing examples: '-42' goes straight to long.Parse and gives -42, and '4660' becomes
        /// '04660' and gives 4660. A non-string value makes hwnd null, so '0' + null is '0' and the
        /// handle is zero. Null data leaves the handle unchanged.
        /// </summary>
        protected override void setInfo(short Info, object data)
        {
            switch ((SetInfoEnum)Info)
            {
                case (SetInfoEnum)SetInfoDdix.SETINFO_HWND:
                    if (data != null)
                    {
                        string hwnd = data as string;
                        // The caller may pass the handle as a negative number; preceding hwnd with a "0" lets an empty string be parsed as 0
                        m._hwnd = new IntPtr(hwnd != null && hwnd.StartsWith("-") ? long.Parse(hwnd) : long.Parse("0" + hwnd));
                    }
                    break;
                case (SetInfoEnum)DDIXLib.DdiSetInfoDdix.DDIX_SETINFO_SET_CONFIGURATIONNAME:
                    m.configurationName = data as string;
                    break;
                // Sets the configuration name and runs the interactive sign-in synchronously; the
                // result is kept for getInfo to return. loadConfig keeps an already loaded
                // configuration, so the name only takes effect when none is loaded.
                case (SetInfoEnum)DDIXLib.DdiSetInfoDdix.DDIX_OAUTH2_TABMODELERCONNECTION_CREATE_REFRESHTOKEN:
                    m.configurationName = data as string;
                    m.lastOAuth2AuthenticationUserTABRefreshToken = TasksUtilities.RunTaskFromSynchronousMethod(() => OAuth2GenerateRefreshToken());
                    break;
                default:
                    base.setInfo(Info, data);
                    break;
            }
        }

        /// <summary>
        /// Signs in interactively and returns the user name read from the token, then a tab, then
        /// the refresh token. When no user can be read, 'rt' is used as the name, giving 'rt', a
        /// tab and the token.
        /// </summary>
        private async Task<string> OAuth2GenerateRefreshToken()
        {
            var tokenData = await OAuth2GenerateTokenData();

            string user = tokenData.GetUserFromToken(false, true);
            if (string.IsNullOrWhiteSpace(user))
            {
                user = "rt"; // something or other
            }

            return user + "\t" + tokenData.RefreshToken;
        }

        /// <summary>
        /// Does nothing until a configuration name is set. Otherwise it reconnects when the saved
        /// configuration differs from the loaded one or a refresh-token access token expires within
        /// 30 seconds. For example, a token expiring 20 seconds from now is earlier than now plus
        /// 30, so the connection is rebuilt with the saved name, user and password, which redeems
        /// the refresh token again.
        /// </summary>
        private void reconnectIfNeeded()
        {
            if (m.configurationName == null)
            {
                return; // not previously connected to a configuration
            }

            if (!m.config.MatchesSavedConfig() || (m.tokenData != null && m.tokenData.ExpirationTime < System.DateTime.UtcNow.AddSeconds(30)))
            {
                Kernel.OutputDebugString(m.config?.ToString() + ": reconnecting because the access token has expired or the configuration has changed");
                m.config = null;
                loadConfig(); // first in case because this is what the connect function expects
                connect(m.configurationName, m.user, m.pass);
            }
        }

        /// <summary>
        /// Loads only when no Config is held, so changing m.configurationName alone does not reload
        /// it; reconnectIfNeeded clears m.config to force a fresh load.
        /// </summary>
        private void loadConfig()
        {
            if (m.config == null)
            {
                m.config = new Config(m.configurationName);
            }
        }

        /// <summary>
        /// Undoes and disposes the impersonation context and clears it, so later calls do nothing
        /// until Impersonate runs again; connectInternal and disconnect call this in finally
        /// blocks.
        /// </summary>
        private void RevertToSelf()
        {
            if (m.impersonatedUser != null)
            {
                m.impersonatedUser.Undo();
                m.impersonatedUser.Dispose();
                m.impersonatedUser = null;
            }
        }

        /// <summary>
        /// Reverts first, so a previous context ends before a new one starts. The user name is
        /// split at backslashes: 'dom\svc' gives domain dom and user svc. A name without a
        /// backslash gets an empty domain, and for 'a\b\c' only a and b are used.
        /// </summary>
        private void Impersonate(string user, string password)
        {
            RevertToSelf();
            string domain = string.Empty;
            string[] arrUser = user.Split('\\');
            if (arrUser.Length > 1)
            {
                domain = arrUser[0];
                user = arrUser[1];
            }
            m.impersonatedUser = ZalviRo.dordelix.Security.Principal.Helper.ImpersonateUser(user, domain, password, ZalviRo.dordelix.Security.Principal.Helper.LOGON32_LOGON_NEW_CREDENTIALS, ZalviRo.dordelix.Security.Principal.Helper.SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation);
        }
    }
}
