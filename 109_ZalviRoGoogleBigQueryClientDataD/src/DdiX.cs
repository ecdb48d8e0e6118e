/*
 * Exposes Google BigQuery through the COM-visible DDI interface: it connects with browser-based
 * OAuth, a stored refresh token or a certificate, lists projects, datasets, tables and columns,
 * runs queries and a few management commands, and returns result rows as strings. The framework
 * calls connect first, then firstData followed by repeated nextData and getData over the single
 * DbDataReader kept in m.adr, whose schema table m.schema supplies the field count. Each instance
 * registers under a numeric id in a static map, so a cancel request received by one instance
 * through setInfo can flag the query running on another. Connections built through the GUI are put
 * in a static cache on disconnect and looked up again by later connects with the same project and
 * client credentials.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;

using System.Windows.Forms;

using DDIXLib;

using ZalviRo.dordelix.AssemblyResolver;
using ZalviRo.Data;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.Data.Ddi.IDdi;
using ZalviRo.dordelix.Gui.Misc;
using ZalviRo.dordelix.Misc;
using ZalviRo.Google.BigQuery.Client.Caching;
using ZalviRo.Google.UI;
using ZalviRo.Google.InfraStructure;
using ZalviRo.Google.BigQuery.InfraStructure;
using ZalviRo.Google.BigQuery.Schema;
using ZalviRo.Google.BigQuery.Jobs;
using ZalviRo.dordelix.Strings;
using ZalviRo.dordelix.Globalization;
using ZalviRo.dordelix.Environment;
using static ZalviRo.Google.BigQuery.Schema.Misc;

namespace ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi {

  [ComVisible(true)]
  [Guid("5E9699E5-460C-4F86-88C4-E477483B1C53")]
  [ComDefaultInterface(typeof(DDIXLib.IDdi))]
  public class DdiX : DdiXImplHelper, DDIXLib.IDdi, IDisposable, IWaitCallback {
    #region static constructor/destructor
    /// <summary>
    /// Built once during type initialization from the D7VISION_PATH environment variable; kept in a
    /// static field so it lives as long as the type.
    /// </summary>
    private static AddPathIfNotPresent addVisionPathIfNotPresent = new AddPathIfNotPresent(ZalviRo.dordelix.Environment.Helper.GetEnvironmentVariable("D7VISION_PATH"));
    /// <summary>
    /// Resolver rooted at the directory of this assembly, created during type initialization before
    /// any instance runs.
    /// </summary>
    private static SimpleCurrentDomainAssemblyResolver assemblyResolver = new SimpleCurrentDomainAssemblyResolver(Path.GetDirectoryName(Assembly.GetAssembly(typeof(DdiX)).Location), "zalviro.*.dll", "zalviro.");
    #endregion

    /// <summary>
    /// Drops every cached BigQuery service; editConfiguration calls this so that connections made
    /// under the old settings are not reused.
    /// </summary>
    public static void ClearBqServiceCache() {
      bqServiceCache.Clear();
    }

    #region Members
    /// <summary>
    /// Per-instance state, kept in one object so the outer class reaches it through the single
    /// field m.
    /// </summary>
    private class Members : IDisposable {
      public long myID;
      /// <summary>
      /// Volatile because setInfo on a different DdiX instance may set it while this instance's
      /// query is polling it through CancelWait.
      /// </summary>
      private volatile bool _cancelQuery = false;
      public bool quietMode = false;
      public string configurationName;
      public Config config;
      public bool connected = true;
      public string user;
      public SecureString pass;
      public string projectId;
      public IBQService conn = null;
      public bool connObtainedWithGUIEnabled;

      // querying data
      public DbDataReader adr;
      public DataTable schema; // must be set whenever "adr" is set 
      #region Internal computed state
      /// <summary>
      /// Null until first read; after that it holds the cached result of the executable-name check.
      /// </summary>
      private bool? inBuilderOrSimplqry;
      #endregion

      public bool cancelQuery {
        get { return _cancelQuery; }
        set { _cancelQuery = value; }
      }
      public bool InBuilderOrSimplqry {
        // The executable name is lower-cased before the compare, so "SimplQry.EXE" matches as
        // well; a null name gives false.
        get {
          if(inBuilderOrSimplqry == null) {
            String exeFileName = Config.GetExecutableFileName();
            if(exeFileName != null)
              exeFileName = exeFileName.ToLower();
            inBuilderOrSimplqry = exeFileName == "simplqry.exe" || exeFileName == "d7vision.exe";
          }
          return (bool)inBuilderOrSimplqry;
        }
      }
      public virtual void Dispose() {
        dispose(true);
      }

      /// <summary>
      /// Unregisters this instance's id so that cancel requests can no longer reach it; any
      /// exception from the removal is swallowed.
      /// </summary>
      private void dispose(bool disposing) {
        try {
          lock (mapId2DdiX)
            mapId2DdiX.Remove(myID);
        } catch(Exception) {
        }
      }
    }
    private Members m = new Members();

    /// <summary>
    /// Matches a three-part dotted path such as ` proj."data-set".tbl`: each part is a plain or
    /// double-quoted identifier of letters, digits, underscore and hyphen, and the first part
    /// includes one leading space, tab, comma or semicolon.
    /// </summary>
    private static string patternPath = @"((?:[ \t,;][""][a-zA-Z_](?:[a-zA-Z_]|[0-9]|[\-])*[""])|(?:[ \t,;][a-zA-Z_](?:[a-zA-Z_]|[0-9]|[\-])*))[\.]((?:[""][a-zA-Z_](?:[a-zA-Z_]|[0-9]|[\-])*[""])|(?:[a-zA-Z_](?:[a-zA-Z_]|[0-9]|[\-])*))[\.]((?:[""][a-zA-Z_](?:[a-zA-Z_]|[0-9]|[\-])*[""])|(?:[a-zA-Z_](?:[a-zA-Z_]|[0-9]|[\-])*))*";
    private static Regex regexPath = new Regex(patternPath, RegexOptions.Compiled);
    /// <summary>
    /// Matches a bracketed name wrapped in double quotes, such as "[x]", so reworkTablePaths can
    /// drop the quotes.
    /// </summary>
    private static String patternQuotedBrackets = @"(?:[""][\[]([^""\[\]]*)[\]][""])+";
    private static Regex regexpatternQuotedBrackets = new Regex(patternQuotedBrackets, RegexOptions.Compiled);

    private static BQServiceCache bqServiceCache = new BQServiceCache();

    /// <summary>
    /// Maps instance ids to live instances; every access locks this dictionary, because cancel
    /// requests arrive from other instances.
    /// </summary>
    private static Dictionary<long, DdiX> mapId2DdiX = new Dictionary<long, DdiX>();

    private static long nextID = 0;
    /// <summary>
    /// Pre-increments under the lock, so the first instance gets id 1 and no two instances share an
    /// id within the process.
    /// </summary>
    private long addThisInMap() {lock(mapId2DdiX) { mapId2DdiX[++nextID] = this; return nextID; }}
    #endregion

    #region Constructor
    public DdiX()
      : base() {
      m.myID = addThisInMap();
    }
    #endregion

    #region Implementation of DdiXImplHelper
    /// <summary>
    /// Releases the previous result before a new query: it clears the cancel flag, disposes the
    /// schema table and reader, and disposes the connection if it is disposable.
    /// </summary>
    protected override void abortIntegration() {
      m.cancelQuery = false;
      if(m.schema != null) {
        m.schema.Dispose();
        m.schema = null;
      }
      if(m.adr != null) {
        m.adr.Close();
        m.adr.Dispose();
        m.adr = null;
      }
      if(m.conn is IDisposable)
        m.conn.Dispose();
    }

    protected override DataTable buildCurrentSelectSchema() {
      return m.schema;
    }

    /// <summary>
    /// String-password overload: it decides whether to connect at all, then forwards. A default
    /// password from the configuration replaces an empty one, and the plain string is wiped in the
    /// finally block on every exit path.
    /// </summary>
    protected override void connect(string ConfigurationName, string User, string Password) {
      try {
        m.configurationName = ConfigurationName;
        loadConfig();
        // When both user and password are the framework's null marker, only the configuration is
        // loaded and no connection is attempted.
        if((User == ZalviRo.Data.Ddi.Common.Helper.NullString) && (Password == ZalviRo.Data.Ddi.Common.Helper.NullString)) {
          return;
        }

        m.user = User;
        m.pass = Password.ToSecureString(false);

        if(String.IsNullOrEmpty(Password)) {
          // pass empty => we check if default pass is provided
          if(m.config.DefaultPass != null) {
            // DefaultPass is a SecureString, so this call goes to the SecureString overload and
            // not back into this method.
            connect(ConfigurationName, User, m.config.DefaultPass);
            return;
          }
          connect(ConfigurationName, User, (SecureString)null);
        }
        else
          base.connect(ConfigurationName, User, Password);
      }
      finally {
        Password.Wipe();
      }
    }

    /// <summary>
    /// Chooses an authentication route and stores the resulting service in m.conn. If the
    /// configuration allows GUI, the session is interactive, and either no certificate applies or
    /// no password was given, OAuth through a browser is used. Otherwise a certificate path means
    /// certificate login, and without one a stored refresh token is the only route. The service is
    /// then tested with a project listing and cleared if the test fails.
    /// </summary>
    protected override void connect(string ConfigurationName, string User, SecureString Password) {
      using(new SetResetCultureInfo()) {
        m.configurationName = ConfigurationName;
        User = ZalviRo.dordelix.Strings.Helper.EmptyIfNull(User).Trim();
        m.user = User;
        m.pass = Password;
        loadConfig();
        // True only when the configuration enables the mode, the trimmed user is non-empty and a
        // password object exists; the user then becomes the project id and the password is handed
        // to the refresh-token helper.
        bool useUserAndPasswordForProjectIdAndRefreshToken = UseUserAndPasswordForProjectIdAndRefreshToken(User, Password);
        // projectId
        if(useUserAndPasswordForProjectIdAndRefreshToken)
          m.projectId = User.ToLower();
        else
          m.projectId = m.config.ProjectId;

        // connection        
        string exeFileName = Config.GetExecutableFileName();
        // A certificate counts only when a certificate path is configured and
        // UseCertificateIfPasswordProvided is set; an empty path always forces false.
        bool useCertificate;
        if(String.IsNullOrEmpty(m.config.CertificateFilePath))
          useCertificate = false;
        else
          useCertificate = m.config.UseCertificateIfPasswordProvided;
        if(m.config.GuiEnabled && System.Environment.UserInteractive && ((!useCertificate) || (Password == null))) {
          // we don't use certificate, but user & password
          m.connObtainedWithGUIEnabled = true;
          // Example: with user "abc" and a password, and the user/password mode off, clientId is
          // "abc" and clientSecret is the password; with an empty user or the mode on, the
          // configured client id and secret are used.
          string clientId = String.IsNullOrEmpty(User) || useUserAndPasswordForProjectIdAndRefreshToken ? m.config.ClientId : User;
          SecureString clientSecret = (Password == null) || useUserAndPasswordForProjectIdAndRefreshToken ? m.config.ClientSecret : Password;

          // The cache key is project id plus client id and secret, the same triple disconnect uses
          // when it adds a connection.
          m.conn = bqServiceCache.Lookup(m.projectId, clientId, clientSecret);
          if(m.conn != null) {
            // Check if it's valid
            try {
              // Listing projects checks that the cached service still works; on any failure the
              // cached entry is not used and a new service is built below.
              m.conn.GetProjects(int.MaxValue).Dispose();
            } catch(Exception) {
              m.conn = null;
            }
          }

          if(m.conn == null) {
            IAuthorizationHelper docbw = null;
            // Default-browser flow: the user copies the authorization code into a dialog box.
            // Unless refresh tokens are disabled, the helper is wrapped to keep a refresh token
            // that comes either from the password or from storage tied to the configuration name.
            if(m.config.UseDefaultWebBrowserForGuiAuthorization) {
              // Use the Default Web Browser (with a little dialog box to get the code back from the user)
              docbw = new AuthorizationHelper();
              if(!m.config.DisableRefreshToken) {
                if(UseUserAndPasswordForProjectIdAndRefreshToken(User, Password)) {
                  docbw = new AuthorizationHelperWithRefreshTokenManagement(docbw, Password);
                  ZalviRo.dordelix.Misc.Helper.OutputDebugString($"{exeFileName}, DdiBigquery: Using Web Browser based Authorization with Refresh Token support from Password.\n");
                } else {
                  docbw = new AuthorizationHelperWithRefreshTokenManagement(docbw, m.configurationName);
                  ZalviRo.dordelix.Misc.Helper.OutputDebugString($"{exeFileName}, DdiBigquery: Using Web Browser based Authorization with Refresh Token support.\n");
                }
              } else {
                ZalviRo.dordelix.Misc.Helper.OutputDebugString($"{exeFileName}, DdiBigquery: Using Web Browser based Authorization WITHOUT Refresh Token support.\n");
              }
              m.conn = BQServiceProvider.GetBQService(m.projectId, clientId, clientSecret, new AskAuthorizationCodeToUserWithDialogBox(), docbw);
            } else {
              // Use a Embedded Browser. (no need to show any dialog box & CallBack to get the code back) 
              docbw = new AuthorizationCodeProviderWithIE();
              if(!m.config.DisableRefreshToken) {
                if(useUserAndPasswordForProjectIdAndRefreshToken) {
                  docbw = new AuthorizationHelperWithRefreshTokenManagement(docbw, Password);
                  ZalviRo.dordelix.Misc.Helper.OutputDebugString($"{exeFileName}, DdiBigquery: Using Refresh Token ONLY (no GUI displayed) based Authorization from Password.\n");
                } else {
                  docbw = new AuthorizationHelperWithRefreshTokenManagement(docbw, m.configurationName);
                  ZalviRo.dordelix.Misc.Helper.OutputDebugString($"{exeFileName}, DdiBigquery: Using Internet Explorer based Authorization with Refresh Token support.\n");
                }
              } else {
                ZalviRo.dordelix.Misc.Helper.OutputDebugString($"{exeFileName}, DdiBigquery: Using Internet Explorer based Authorization WITHOUT Refresh Token support.\n");
              }
              m.conn = BQServiceProvider.GetBQService(m.projectId, m.config.ClientId, m.config.ClientSecret, docbw);
            }
          }
        } else {
          m.connObtainedWithGUIEnabled = false;
          if(!String.IsNullOrEmpty(m.config.CertificateFilePath)) {
            // Certificate login falls back to the configured default e-mail and password when none
            // were supplied.
            if(String.IsNullOrEmpty(User))
              User = m.config.DefaultEmail;
            if(Password == null)
              Password = m.config.DefaultPass;
            m.conn = BQServiceProvider.GetBQService(m.projectId, m.config.CertificateFilePath, User, Password);
            ZalviRo.dordelix.Misc.Helper.OutputDebugString($"{exeFileName}, DdiBigquery: Using Certificate based Authorization.\n");
          } else {
            // User & Password provided, but certificate not activated
            IAuthorizationHelper docbw = null;
            // Without a certificate the refresh token is the only non-interactive route, so
            // disabling it leaves no way to connect.
            if(m.config.DisableRefreshToken)
              throw new Exception("Can't connect bacause the Certificate parameters are not defined and the use of a predefined Refresh Token is disabled");
            String clientId = String.IsNullOrEmpty(User) || useUserAndPasswordForProjectIdAndRefreshToken ? m.config.ClientId : User;
            SecureString clientSecret = (Password == null) || useUserAndPasswordForProjectIdAndRefreshToken ? m.config.ClientSecret : Password;
            // Interactive authorization is switched off here, so this service can only authorize
            // through the refresh token supplied by the wrapper below.
            docbw = new AuthorizationHelper { DisableGetAuthorizationImplementation = true };
            if(useUserAndPasswordForProjectIdAndRefreshToken) {
              docbw = new AuthorizationHelperWithRefreshTokenManagement(docbw, Password);
              ZalviRo.dordelix.Misc.Helper.OutputDebugString($"{exeFileName}, DdiBigquery: Using Refresh Token ONLY (no GUI displayed) based Authorization from Password.\n");
            } else {
              docbw = new AuthorizationHelperWithRefreshTokenManagement(docbw, m.configurationName);
              ZalviRo.dordelix.Misc.Helper.OutputDebugString($"{exeFileName}, DdiBigquery: Using Refresh Token ONLY (no GUI displayed) based Authorization.\n");
            }
            // A null is passed where the GUI branch passes the dialog that asks the user for the
            // authorization code.
            m.conn = BQServiceProvider.GetBQService(m.projectId, clientId, clientSecret, null, docbw);
          }
        }
        // A failed test leaves m.conn null, so getConnected reports false, and the original
        // exception reaches the caller.
        try {
          //pour tester la connexion
          m.conn.GetProjects(int.MaxValue).Dispose();
        } catch(Exception) {
          m.conn = null;
          throw;
        }
      }
    }

    protected override void disconnect() {
      if(m.conn != null) {
        // Only connections built through the GUI are cached, keyed by the same project and client
        // credentials that connect uses for the lookup.
        if(m.connObtainedWithGUIEnabled && !m.config.DisableConnectionCache) {
          bool useUserAndPassword = UseUserAndPasswordForProjectIdAndRefreshToken(m.user, m.pass);
          string clientId = String.IsNullOrEmpty(m.user) || useUserAndPassword ? m.config.ClientId : m.user;
          SecureString clientSecret = (m.pass == null) || useUserAndPassword ? m.config.ClientSecret : m.pass;
          // Only the cache entry is added here; the service held in m.conn is then disposed and
          // the field cleared.
          bqServiceCache.Add(m.projectId, clientId, clientSecret, m.conn);
        }
        m.conn.Dispose();
        m.conn = null;
      }
    }
    
    /// <summary>
    /// Handles a small command language split on spaces: "drop table|dataset p.d[.t]", "create
    /// dataset p.d [description...]", and "copy|append table source target". Any other input, or
    /// fewer than three tokens, ends in NotImplementedException. Project ids pass through the alias
    /// map before each service call.
    /// </summary>
    protected override int execDirect(string SQL) {
      reconnectIfNeeded();

      String[] splitted = SQL.Split( new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
      if(splitted.Length >= 3) {
        String lowerCmd = splitted[0].Trim().ToLower();
        String lowerCmdKind1 = splitted[1].Trim().ToLower();
        // A space is prepended because regexPath requires a separator before the first path part;
        // the result is only used by "create dataset".
        String schemaName = reworkTablePaths(" " + splitted[2].Trim()).Trim();
        if(lowerCmd == "drop") {
          if(splitted.Length != 3)
            throw new Exception("drop table projectId.datasetId.tableId");
          if(lowerCmdKind1 == "table") {
            // After splitting, specif[0] is the project or alias, specif[1] the dataset and
            // specif[2] the table.
            String[] specif = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(splitPath(splitted[2]));
            m.conn.DropTable(specif[1], specif[2], m.config.MapAliasesToRealProjectID.GetProjectId(specif[0], true));
            return 0;
          } else if(lowerCmdKind1 == "dataset") {
            String[] specif = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(splitPath(splitted[2]));
            m.conn.DropDataSet(specif[1], m.config.MapAliasesToRealProjectID.GetProjectId(specif[0], true));
            return 0;
          }
        } else if(lowerCmd == "create") {
          if(lowerCmdKind1 == "dataset") {
            String description  = null;
            // Tokens after the path are joined with single spaces into the description; runs of
            // spaces collapse, and with no extra tokens the description stays null.
            for(int i = 3; i < splitted.Length; i ++) {
              if(description == null)
                description = splitted[i];
              else
                description += " " + splitted[i];
            }
            String[] specif = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(splitPath(schemaName));
            m.conn.CreateDataSet(specif[1], m.config.MapAliasesToRealProjectID.GetProjectId(specif[0], true), description, null);
            return 0;
          }
        } else if((lowerCmd == "copy") || (lowerCmd == "append")) {
          // Both commands take the same path; "append" only sets the append flag passed to
          // CopyTable.
          bool append = lowerCmd == "append";
          if(splitted.Length != 4)
            throw new Exception("copy|append table sourceProjectId.sourceDatasetId.sourceTableId targetProjectId.targetDatasetId.targetTableId");
          if(lowerCmdKind1 == "table") {
            String[] sourceSpecif = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(splitPath(splitted[2]));
            String[] targetSpecif = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(splitPath(splitted[3]));
            m.conn.CopyTable(sourceSpecif[1], targetSpecif[1], true, append, sourceSpecif[2], m.config.MapAliasesToRealProjectID.GetProjectId(sourceSpecif[0], true), targetSpecif[2], m.config.MapAliasesToRealProjectID.GetProjectId(targetSpecif[0], true));
            return 0;
          }
        }
      }
      throw new NotImplementedException("The following statements are supported: 'create dataset', 'drop dataset','drop table', 'copy table', 'append table'.");
    }

    /// <summary>
    /// Opens a new result set and returns whether it has a first row. A leading "schema " makes the
    /// rows returned be the column schema of the result instead of its data. The words jobs, job,
    /// tables, columns and table select metadata readers; any other text is rewritten by
    /// reworkTablePaths and run as a query.
    /// </summary>
    protected override bool firstData(string SQL) {
      abortIntegration();
      using(new SetResetCultureInfo()) {
        reconnectIfNeeded();
        bool returnSchema = SQL.StartsWith("schema ");
        if(returnSchema)
          SQL = SQL.Substring(7);
        if(SQL == "jobs") {
          DataTable jobsDt = m.conn.GetJobs(null, int.MaxValue);
          m.adr = jobsDt.CreateDataReader();
        } else if(SQL.StartsWith("job ")) {
          String[] splitted = SQL.Split(new char[] {' '});
          if(splitted.Length < 2)
            throw new ArgumentException("The 'job' command must be followed by a job id");
          DataTable jobDt = m.conn.GetJob(splitted[1], null).ToJobsDataTable();
          m.adr = jobDt.CreateDataReader();
        } else if(SQL.StartsWith("tables ")) {
          String[] splitted = SQL.Split(new char[] {' '});
          if(splitted.Length < 2)
            throw new ArgumentException("The 'tables' command must be followed by a dataset id");
          DataTable tables = m.conn.GetTables(splitted[1], null, true, int.MaxValue);
          m.adr = tables.CreateDataReader();
        } else if(SQL.StartsWith("columns ")) {
          String[] splitted = SQL.Split(new char[] {' '});
          if(splitted.Length < 2)
            throw new ArgumentException("The 'columns' command must be followed by a table id");
          DataTable columns = m.conn.GetColumns(splitted[1], null);
          m.adr = columns.CreateDataReader();
        } else if(SQL.StartsWith("table ")) {
          String[] splitted = SQL.Split(new char[] {' '});
          if(splitted.Length < 2)
            throw new ArgumentException("The 'table' command must be followed by a table id");
          m.adr = m.conn.ReadTable(splitted[1]);
        } else {
          String reworkedSql = reworkTablePaths(SQL);
          IBQQuery query = m.conn.CreateQuery(reworkedSql);
          // The instance passes itself as the wait callback, so the running query can see the flag
          // that CancelWait returns.
          m.adr = query.Execute(this);
        }

        // m.schema is set here, before updateCurrentSelectSchema runs, because
        // buildCurrentSelectSchema and getFieldCount both read it.
        m.schema = m.adr.GetSchemaTable();
        if(returnSchema) {
          // For a "schema" request the schema table becomes the data, and its own schema table
          // describes the columns returned.
          m.adr = m.schema.CreateDataReader();
          m.schema = m.adr.GetSchemaTable();
        }
        updateCurrentSelectSchema();
        return m.adr.Read();
      }
    }
    protected override string describe(short nField, out int Type, out int Len, out short Dec, out int Null) {
      return base.describe(nField, out Type, out Len, out Dec, out Null);
    }
    protected override bool getConnected() {
      return (m.connected) && (m.conn != null);
    }
    /// <summary>
    /// Describes paths as exactly three levels (project.dataset.table) with '.' separators and '"'
    /// as the identifier delimiter.
    /// </summary>
    protected override DdiConnectionInfos getConnectionInfos() {
      //Needed to avoid 'Unrecognized memory path format: NULL.' errors to be returned by the DDI framework
      DdiConnectionInfos ci = new DdiConnectionInfos();
      ci.DDIId = DdiConnectionInfos.DdiIds.id_BigQuery;
      ci.MinLevel = 3;
      ci.MaxLevel = 3;
      ci.Separators = new Char[ci.MaxLevel];
      // Configure level intial space skipping
      DdiSmallParserRules.OneForm beginningForm = new DdiSmallParserRules.OneForm();
      beginningForm.Add(DdiSmallParserRules.SParserConst.SkipSpace);

      for(int i = 0; i < ci.MaxLevel; i++) {
        ci.Separators[i] = '.';
      }
      ci.ParserRules.Delimiters = new Char[1] { '"' };
      ci.ParserRules.Forms = new List<DdiSmallParserRules.OneForm>();
      ci.ParserRules.FormsLevel = new List<int>();

      // Each pass takes the previous form, drops its last element (the trailing SkipSpace), adds
      // SkipDot except at level 1, then Identifier and SkipSpace; FormsLevel records the level as
      // i + 1.
      for(int i = 0; i < ci.MaxLevel; i++) {
        ci.ParserRules.FormsLevel.Add(i + 1);
        DdiSmallParserRules.OneForm form = new DdiSmallParserRules.OneForm(beginningForm);
        form.RemoveAt(form.Count - 1);
        if(i != 0)
          form.Add(DdiSmallParserRules.SParserConst.SkipDot);
        form.Add(DdiSmallParserRules.SParserConst.Identifier);
        form.Add(DdiSmallParserRules.SParserConst.SkipSpace);

        ci.ParserRules.Forms.Add(form);
        beginningForm = form;
      }

      ci.Capabilities.set_ops |= ZalviRo.Data.Ddi.Common.CapabilitySource.Set_ops.sopAddColumn |
                                 ZalviRo.Data.Ddi.Common.CapabilitySource.Set_ops.sopDeleteTable |
                                 ZalviRo.Data.Ddi.Common.CapabilitySource.Set_ops.sopDeleteColumn |
                                 ZalviRo.Data.Ddi.Common.CapabilitySource.Set_ops.sopMakeJunctionTable;
      if((ci.Capabilities.set_ops & ZalviRo.Data.Ddi.Common.CapabilitySource.Set_ops.sopCreateKeyOrIndex) ==
                                          ZalviRo.Data.Ddi.Common.CapabilitySource.Set_ops.sopCreateKeyOrIndex)
        ci.Capabilities.set_ops = ci.Capabilities.set_ops ^ ZalviRo.Data.Ddi.Common.CapabilitySource.Set_ops.sopCreateKeyOrIndex;

      // new error D6182
      ci.Capabilities.set_ops = ZalviRo.Data.Ddi.Common.CapabilitySource.Set_ops.sopWhereLikeDateString |
                                ZalviRo.Data.Ddi.Common.CapabilitySource.Set_ops.sopOrderByAscDesc |
                                ZalviRo.Data.Ddi.Common.CapabilitySource.Set_ops.sopWhereInSubset |
                                ZalviRo.Data.Ddi.Common.CapabilitySource.Set_ops.sopReturnExecutedSql |
                                ZalviRo.Data.Ddi.Common.CapabilitySource.Set_ops.sopReturnExecutedSqlInGeneralQuery;

      // Format patterns passed to the framework as they stand for dates and timestamps.
      ci.NativeDateFormat = "yyyy-mm-dd 00:00:00";
      ci.NativeTimeStampFormat = "yyyy-mm-dd HH:MM:SS.NNNNNN";
      ci.Capabilities.summary |= ZalviRo.Data.Ddi.Common.CapabilitySource.Summary.supSummarySizes;
      ci.Capabilities.specific |= ZalviRo.Data.Ddi.Common.CapabilitySource.Specific.spcColAccess;
      ci.Capabilities.aggregation_ops |= ZalviRo.Data.Ddi.Common.CapabilitySource.Aggregation_ops.aopDistinct;
      // Distinct aggregation is advertised and function-in-where aggregation is removed, leaving
      // the other aggregation bits unchanged.
      ci.Capabilities.aggregation_ops &= ~ZalviRo.Data.Ddi.Common.CapabilitySource.Aggregation_ops.aopFunctionWhere;

      return ci;
    }
    /// <summary>
    /// Index is 1-based from the framework and is shifted to the reader's 0-based ordinal; null or
    /// DBNull values become the framework's null marker string.
    /// </summary>
    protected override String getData(short Index) {
      if(hasColumnsOrTableDataReader())
        return getColumnOrTableData(Index);
      object obj = m.adr[Index - 1];
      if(ZalviRo.Data.Helper.IsNullOrDBNull(obj))
        return ZalviRo.Data.Ddi.Common.Helper.NullString;
      else
        return obj.ToString();
    }
    /// <summary>
    /// Same 1-based to 0-based shift as getData; null or DBNull gives a null DateTime.
    /// </summary>
    protected override DateTime? getDataAsDateTime(int index) {
      index--;
      if(ZalviRo.Data.Helper.IsNullOrDBNull(m.adr[index]))
        return null;
      return m.adr.GetDateTime(index);
    }
    protected override short getFieldCount() {
      if(hasColumnsOrTableDataReader())
        return base.getFieldCount();
      // One schema row per result column, so the row count is the field count.
      return (short)m.schema.Rows.Count;
    }
    protected override object getInfo(short Info, uint dwReserved) {
      switch(Info) {
      // Returns this instance's map id as text; a cancel request later sends it back through
      // setInfo.
      case (short)GetInfoEnum.MI_GETINFO_STRING_FOR_CANCEL_QUERY: //45
        return $"{m.myID}";
      case (short)GetInfoEnum.MI_GETINFO_INFOS_FOR_IDdiProviderForCancelQuery:
        // Gives the configuration name followed by null-marker user and password and two empty
        // fields, joined with ConnectInfoSeperator.
        return $"{m.config.ConfigurationName}{ConnectInfoSeperator}{ZalviRo.Data.Ddi.Common.Helper.NullString}{ConnectInfoSeperator}{ZalviRo.Data.Ddi.Common.Helper.NullString}{ConnectInfoSeperator}{String.Empty}{ConnectInfoSeperator}{String.Empty}";
      }
      return base.getInfo(Info, dwReserved);
    }//protected override object getInfo(short Info, uint dwReserved)
    protected override void setInfo(short Info, Object data) {
      switch(Info) {
      case (short)SetInfoEnum.MI_SETINFO_CANCEL_QUERY: {
          // Only the text before the first separator is parsed as the id; the flag is set on the
          // instance found under that id, which may not be this one.
          Int64 id = Int64.Parse(((String)data).Split(new Char[] { ConnectInfoSeperator })[0]);
          DdiX ddiX;
          lock(mapId2DdiX)
            ddiX = mapId2DdiX[id];
          ddiX.m.cancelQuery = true;
          break;
        }
      }
    }
    protected override string getSourceFunctionsBaseFileName() {
      return "FctBigQuery";
    }

    protected override bool nextData() {
      using(new SetResetCultureInfo()) {
        if(hasColumnsOrTableDataReader())
          return nextColumnOrTable();
        return m.adr.Read();
      }
    }
    protected override string getTablesQuery(string path) {
      return null;
    }
    /// <summary>
    /// Lists the children of a path. The level comes from getTableNameLevel and drops by one when
    /// any part holds a wildcard. Level 0 lists projects, extra configured projects and aliases;
    /// level 1 lists datasets; deeper levels list tables. An empty path is read as "*".
    /// </summary>
    protected override DataTable getTables(string path) {
      reconnectIfNeeded();
      DataTable dt = ZalviRo.Data.Ddi.Common.Helper.CreateDdiTablesDataTable();
      path = path.Trim();
      if(path == "")
        path = "*";
      int tableNameLevel = getTableNameLevel(path);
      String[] splittedPath = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(splitPath(path));
      for(int i = 0; i < splittedPath.Count(); i++) {
        if(ZalviRo.Data.Ddi.Common.Helper.ContainsWildCards(splittedPath[i])) {
          tableNameLevel--;
          break;
        }
      }
      switch(tableNameLevel) {
      case 0: {
          DataTable projects = m.conn.GetProjects(int.MaxValue);
          HashSet<String> listedProjectsIds = new HashSet<string>();
          foreach(DataRow dr in projects.Rows) {
            String projectId = dr[ProjectIdColumnName].ToString();
            listedProjectsIds.Add(projectId);
            dt.Rows.Add("\"" + projectId + "\"",
                        ZalviRo.dordelix.Strings.Helper.EmptyIfNull(dr[ProjectCommentColumnName], true));
          }// foreach
          // Extra project ids and aliases that the service already listed are skipped, so each
          // name shows up once.
          foreach (String extraProjectId in m.config.ExtraProjectsIds.Where(data => !listedProjectsIds.Contains(data))) {
            dt.Rows.Add("\"" + extraProjectId + "\"",
                        String.Empty);
          }// foreach
          foreach(var aliasWithComment in m.config.MapAliasesToRealProjectID.Aliases.Where(data => !listedProjectsIds.Contains(data)).Select( data => new {name = data, comment = "Alias for [" + m.config.MapAliasesToRealProjectID.GetProjectId(data, true) + "]"})) {
            dt.Rows.Add("\"" + aliasWithComment.name + "\"",
                        aliasWithComment.comment);
          }
          dt.DefaultView.Sort = ZalviRo.Data.Ddi.Common.Helper.DDI_TABLE_DT_path + " ASC";
          // Sorting through the default view and copying to a new table gives rows ordered by
          // path.
          dt = dt.DefaultView.ToTable();
          break;
        }
      case 1: {
          DataTable datasets = m.conn.GetDatasets(m.config.MapAliasesToRealProjectID.GetProjectId(splittedPath[0], true));
          foreach(DataRow dr in datasets.Rows) {
            // The project part is written as the caller gave it, so an alias stays in the returned
            // path while the service call uses the real project id.
            dt.Rows.Add("\"" + splittedPath[0] + "\".\"" + dr[DataSetNameColumnName].ToString() + "\"",
                        ZalviRo.dordelix.Strings.Helper.EmptyIfNull(dr[DataSetCommentColumnName], true));
          }// foreach
          break;
        }
      default: {
          bool detailRequested = false;
          // At this level the second path part is the dataset; a leading "$" is stripped and
          // requests size, row and time details.
          String projectId = splittedPath[1];
          if(projectId.StartsWith("$")) {
            detailRequested = true;
            projectId = projectId.Substring(1);
          }
          // Details are also fetched when the configuration always asks for them, or when the user
          // holds Ctrl in an interactive simplqry.exe or d7vision.exe session.
          if(m.config.AlwaysGetTableDetails ||
             (System.Environment.UserInteractive && m.InBuilderOrSimplqry && KeyStateInfo.GetKeyState(Keys.ControlKey).IsPressed))
            detailRequested = true;
          DataTable tables = m.conn.GetTables(projectId, m.config.MapAliasesToRealProjectID.GetProjectId(splittedPath[0], true), detailRequested);
          foreach(DataRow dr in tables.Rows) {
            String comment;
            if(detailRequested) {
              // Example: 1234567 bytes gives "1,234,567 bytes", grouped by thousands with the
              // current culture's separator; the try below keeps whatever parts were appended
              // before the first cast fails.
              comment = ((long)dr[NumBytesColumnName]).ToString("#,##0") + " bytes";
              try {
                comment += ", " + ((long)dr[NumRowsColumnName]).ToString("#,##0") + " rows";
                comment += ", creation time=" + ((DateTime)dr[CreationTimeColumnName]).ToString("yyyy-MM-dd HH:mm:ss");
                comment += ", last modified time=" + ((DateTime)dr[LastModifiedTimeColumnName]).ToString("yyyy-MM-dd HH:mm:ss");
              } catch(Exception) {
                // Nothing to do
              }
            } else
              comment = ZalviRo.dordelix.Strings.Helper.EmptyIfNull(dr[TableCommentColumnName], true).ToString();
            dt.Rows.Add("\"" + splittedPath[0] + "\".\"" + dr[DataSetNameColumnName].ToString() + "\".\"" + dr[TableNameColumnName].ToString() + "\"",
                        comment);
          }// foreach
          break;
        }
      }
      return dt;
    }//protected override DataTable getTables(string path)
    /// <summary>
    /// Expects a full project.dataset.table path, resolves the project alias, and turns each schema
    /// row into a DDI column row with the mapped type, size, scale and name.
    /// </summary>
    protected override DataTable getColumns(string path) {

      reconnectIfNeeded();
      DataTable dt = ZalviRo.Data.Ddi.Common.Helper.CreateDdiColumnsDataTable();
      String[] splittedTablePath = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(splitPath(path));

      DataTable columns = m.conn.GetColumns(splittedTablePath[1], splittedTablePath[2], m.config.MapAliasesToRealProjectID.GetProjectId(splittedTablePath[0], true));
      foreach(DataRow dr in columns.Rows) {
        // The provider type is converted to SqlDbType, then to the DDI type code; the code is
        // stored both as a byte column type and as an int.
        int bigQueryTypeAsInt = (int)ZalviRo.Data.Ddi.Common.Helper.SqlDbType2DDIDataType((SqlDbType)ZalviRo.dordelix.Misc.Converter.ChangeObjectType(typeof(SqlDbType), dr[SchemaTableColumn.ProviderType]), true);
        byte columnDdiType = (byte)bigQueryTypeAsInt;
        String columnBigQueryType = dr["DataTypeName"].ToString();
        int len = (int)ZalviRo.dordelix.Misc.Converter.ChangeObjectType(typeof(int), dr[SchemaTableColumn.ColumnSize]);
        short decimals = (short)ZalviRo.dordelix.Misc.Converter.ChangeObjectType(typeof(short), dr[SchemaTableColumn.NumericScale]);
        object columnName = dr[SchemaTableColumn.ColumnName];
        dt.Rows.Add(columnDdiType, len, decimals, columnName, String.Empty, columnBigQueryType, bigQueryTypeAsInt, columnBigQueryType);
      }
      return dt;
    }//protected override DataTable getColumns(string path)

    protected override void setQuietMode(bool bQuietMode) {
      m.quietMode = bQuietMode;
    }

    /// <summary>
    /// Splits on '.', with '"' as the delimiter that can quote a part.
    /// </summary>
    protected override String[] splitPath(String path) {
      return ZalviRo.Data.Helper.SplitPath(path, '.', '"');
    }
    /// <summary>
    /// Clears the connection cache, then opens the configuration editor through its COM ProgID; a
    /// COMException is thrown if that ProgID is not registered.
    /// </summary>
    protected override object editConfiguration(string configurationName, IntPtr hwnd, object extra) {
      ClearBqServiceCache();
      Type simpleType = Type.GetTypeFromProgID("ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.UI.DdiConfigurationX");
      if(null == simpleType)
        throw new System.Runtime.InteropServices.COMException("Progid not found: ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.UI.DdiConfigurationX");
      IDdiConfigurationDefinitionLib.IDdiConfiguration simpleobj = (IDdiConfigurationDefinitionLib.IDdiConfiguration)Activator.CreateInstance(simpleType);
      simpleobj.EditConfiguration(configurationName, hwnd, extra);
      return null;
    }
    #endregion
    #region Internal Helpers
    /// <summary>
    /// Does nothing before the first connect. When the saved configuration no longer matches the
    /// loaded one, it forces a reload and reconnects with the stored user and password.
    /// </summary>
    void reconnectIfNeeded() {
      if(m.configurationName == null)
        return;
      if(!m.config.MatchesSavedConfig(m.configurationName)) {
        m.config = null;
        loadConfig();
        connect(m.configurationName, m.user, m.pass);
      }
    }

    /// <summary>
    /// Loads only when no configuration is held, which is why reconnectIfNeeded clears m.config
    /// first.
    /// </summary>
    void loadConfig() {
      if(m.config == null)
        m.config = new Config(m.configurationName);
    }
    /// <summary>
    /// Quotes every component and joins them with dots; components a, b and c give "a"."b"."c".
    /// </summary>
    static private String GooglePathToStandardPath(String path) {
      String[] splitted = ZalviRo.Google.BigQuery.InfraStructure.Ids.SplitPath(path);
      String result = String.Empty;
      bool first = true;
      foreach(String component in splitted) {
        if(first)
          first = false;
        else
          result += ".";
        result += "\"" + component + "\"";
      }
      return result;
    }
    /// <summary>
    /// Rewrites the parts of the SQL outside string literals; parts marked IsString are appended
    /// unchanged. First "\"[x]\"" loses its quotes, then each dotted path becomes a bracketed name
    /// with the project alias resolved. Example: ` myalias.ds.tbl` becomes ` [realproj:ds.tbl]`
    /// when myalias maps to realproj.
    /// </summary>
    String reworkTablePaths(String sql) {
      StringBuilder result = new StringBuilder();
      foreach(ZalviRo.dordelix.Strings.Extensions.StringElement se in sql.SplitStringsAndNonStrings("'", '\\')) {

        if(se.IsString)
          result.Append(se.Str);
        else {
          //Remove aliases
          int i = 0;
          // Match positions refer to the string before any replacement, so i accumulates the
          // length change; replacing "\"[x]\"" (5 characters) with "[x]" (3) lowers i by 2 for
          // later matches.
          foreach(var match in regexpatternQuotedBrackets.Matches(se.Str)) {
            GroupCollection groups = ((Match)match).Groups;
            if(groups.Count == 2) {
              Group groupWithQuotes = groups[0];
              String replacementAlias = "[" + groups[1] + "]";
              int length_before = se.Str.Length;
              int index_in_str = groupWithQuotes.Index + i;
              se.Str = se.Str.Substring(0, index_in_str) + replacementAlias + se.Str.Substring(index_in_str + groupWithQuotes.Length);
              i = i + se.Str.Length - length_before;
            }
          }

          //Reformat paths
          i = 0;
          foreach(var match in regexPath.Matches(se.Str)) {
            GroupCollection groups = ((Match)match).Groups;
            int groups_count = groups.Count;
            // regexPath defines three groups, so groups_count is 4, and a colon is placed after
            // the project and a dot before the table.
            if((groups_count == 3)||(groups_count == 4)) {
              Group matchGroup = groups[0];
              StringBuilder sb = new StringBuilder();
              bool is_first = true;
              for(int j = 1; j < groups_count; j++) {
                String aPiece = groups[j].ToString();
                if(is_first) {
                  // The separator captured with the first part is kept outside the opening
                  // bracket, so ",a.b.c" becomes ",[a:b.c]".
                  if(" \t,;".Contains(aPiece[0])) {
                    sb.Append(aPiece[0]);
                    sb.Append("[");
                    aPiece = aPiece.Substring(1);
                  } else 
                    sb.Append("[");
                  aPiece = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(aPiece, '"');
                  // Only the first part goes through the alias map; the dataset and table parts
                  // are copied with their quotes removed.
                  aPiece = m.config.MapAliasesToRealProjectID.GetProjectId(aPiece, true);
                  sb.Append( aPiece);
                  is_first = false;
                }
                else  {
                  if((4 == groups_count) && (2 == j))
                    sb.Append(':');
                  else
                    sb.Append('.');
                  aPiece = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(aPiece, '"');
                  sb.Append(aPiece);
                }
              }
              sb.Append("]");
              
              String reformatted = sb.ToString();
              int length_before = se.Str.Length;
              int index_in_str = matchGroup.Index + i;
              se.Str = se.Str.Substring(0, index_in_str) + reformatted + se.Str.Substring(index_in_str + matchGroup.Length);
              i = i + se.Str.Length - length_before;
            }
          }// foreach
          result.Append(se.Str);
        }
      }
      return result.ToString();
    }

    bool UseUserAndPasswordForProjectIdAndRefreshToken(string user, SecureString pass) {
      return m.config.UseUserAndPasswordAsProjectIdAndRefreshToken && !String.IsNullOrEmpty(user) && (pass != null);
    }
    #endregion

    #region IDisposable
    public void Dispose() {
    }
    #endregion

    #region IWaitCallback
    /// <summary>
    /// Reports the flag set by a cancel request through setInfo; abortIntegration clears it before
    /// each new query.
    /// </summary>
    public bool CancelWait() {
      return m.cancelQuery;
    }
    #endregion




  }//class DdiX

}//namespace ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi
