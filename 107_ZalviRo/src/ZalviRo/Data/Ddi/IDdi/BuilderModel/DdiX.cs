/*
 * Exposes a builder project model as a COM data source. Callers connect with a configuration name.
 * SQL sent to firstData or execDirect is rewritten by ModelSQLBuild against the loaded project,
 * then run on a second DDI connection to the configured datasource. The project and that model
 * connection are both created on first use and cached, and a model reload clears the cached query
 * list. While _queryRunning is set, field counts, rows and schema come from the model connection;
 * firstData sets the flag and abortIntegration clears it. Identity values given through setInfo
 * are stored and applied when the connection or project is created.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.Security;

using System.Windows.Forms;
using ZalviRo.Core;
using ZalviRo.dordelix.Globalization;
using ZalviRo.Core.Exceptions;
using ZalviRo.Core.Objects;
using ZalviRo.Core.Strings;
using ZalviRo.Core.Win32;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.Data.Ddi.IDdi.BuilderModel.Data;
using ZalviRo.Data.Ddi.IDdi.BuilderModel.Metadata;
using ZalviRo.Data.Ddi.IDdi.BuilderModel.UI;
using ZalviRo.Data.Ddi.Unsafe;
using ZalviRo.Data.Reader;

namespace ZalviRo.Data.Ddi.IDdi.BuilderModel
{
    [ComVisible(true)]
    [Guid("610ED3B8-EBF3-4777-BF59-0D61BBC24EBD")]
    [ComDefaultInterface(typeof(DDIXLib.IDdi))]
    public class DdiX : DdiXImplHelper, DDIXLib.IDdi
    {
        private bool _connected = false;
        private SchemaTable _schemaTable = null;    // Dangereux de l'assigner sans "pinçage" !
        /// <summary>
        /// While this is false, field count, data, row and schema calls do not read from the model
        /// connection.
        /// </summary>
        private bool _queryRunning;
        private int _rowIndex;

        /// <summary>
        /// Applied only when GetModelDdiConnection opens the connection, so changing it through
        /// setQuietMode later does not reach an open connection.
        /// </summary>
        private bool _quietMode = true;

        private Config _config;
        private string _modelUser = string.Empty;
        /// <summary>
        /// Connection to the configured datasource that runs the rewritten SQL. It is null until
        /// first use, and again after disconnect or a failed state check.
        /// </summary>
        private DDIXLib.IDdi _modelDdiCnx = null;
        private System.Security.SecureString _modelPwd = null;

        /// <summary>
        /// Null makes the next CheckModelDdiConnectionState call probe at once.
        /// </summary>
        private DateTime? _nextTimeToCheckModelDdiConnection = null;

        /// <summary>
        /// Filled once from the model connection's connection information, then reused.
        /// </summary>
        private CapabilitySource _modelDdiCap = null;

        /// <summary>
        /// Passed to the project only in its constructor, so values set after the project is first
        /// built do not reach it.
        /// </summary>
        protected uint _clientProcessID;
        protected uint _clientThreadID;
        
        #region Variables for the Impersonation
        /// <summary>
        /// Externally authenticated identity, given through setInfo()
        /// </summary>    
        private string ExternallyAuth;
        /// <summary>
        /// user retrieved from the externally authenticated identity
        /// </summary>
        private string ExternallyIdentifiedUser;
        /// <summary>
        /// current protocol: could be windowNT, Kerberos, LDAP, etc.
        /// </summary>        
        private NTAuth.protocol AuthenticationProtocol;
        
        private string SecureUserID;    // MI_SETINFO_USER_ID
        private System.Security.SecureString SecurePassword; // MI_SETINFO_PASSWORD (Readonly)           
        #endregion
        
        #region Builder Models vars
        
        private ZalviRoProject _ZalviRoPrj;

        /// <summary>
        /// Query list cached by getTables and cleared by ResetCurrentQueriesTables when the project
        /// reloads its model.
        /// </summary>
        private DataTable _ZalviRoPrjQueriesTables = null;
        #endregion

        #region Abstract overrides

        /// <summary>
        /// After the flag is cleared, getData and nextData throw NotSupportedException unless a
        /// column or table reader is active. getFieldCount falls back to the base class.
        /// </summary>
        protected override void abortIntegration()
        {
            if (_queryRunning)
            {
                _queryRunning = false;  // attention(queryRunning = true) !!!
            }

            if (_modelDdiCnx != null)
			{
				_modelDdiCnx.AbortIntegration();
            }

            _schemaTable = _schemaTable.DisposeIfDisposable();
        }

        /// <summary>
        /// Only stores the credentials and reads the configuration; the model connection opens on
        /// first use. The SecureString is copied, so the stored password does not depend on the
        /// caller's instance.
        /// </summary>
        protected override void connect(string ConfigurationName, string User, SecureString Password)
        {
            _modelUser = User;

            _modelPwd = Password.Copy();

            _config = new Config();
            _config.ReadConfig(ConfigurationName);
            
            _connected = true;
        }

        /// <summary>
        /// A failing Disconnect is only traced. The reference is dropped either way, so the next
        /// use opens a new connection.
        /// </summary>
        protected override void disconnect()
        {
            if (_modelDdiCnx != null)
            {
                try
                {
                    _modelDdiCnx.Disconnect();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format("*** Error in ZalviRo.Data.Ddi.IDdi.BuilderModel.DdiX::disconnect(): {0}", ex.GetMessage(includeExceptionName: true)));
                }

                _modelDdiCnx = null;
            }

            _connected = false;
        }
        #endregion

        #region Builder Model ctx
        
        /// <summary>
        /// The first call builds the project from the configured model file. Later calls ask it
        /// whether that file needs reloading and, if so, clear the cached query list. Any failure,
        /// including an empty path, is traced and replaced by a generic load error that names the
        /// file, so callers do not see the original exception type.
        /// </summary>
        private ZalviRoProject GetZalviRoProject()
        {
            try
            {
                if (_ZalviRoPrj == null)
                {
                    _ZalviRoPrj = new ZalviRoProject(_config.BuilderModelFile, _modelUser, _modelPwd, ExternallyAuth, SecureUserID, _clientProcessID, _clientThreadID);
                }
                else
                {
                    if (_ZalviRoPrj.CheckReloadModel(_config.BuilderModelFile))
                        ResetCurrentQueriesTables();
                }
                
                return _ZalviRoPrj;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("*** Error in ZalviRo.Data.Ddi.IDdi.BuilderModel.DdiX::GetZalviRoProject(): {0}", ex.GetMessage(includeExceptionName: true)));
                throw new Exception(string.Format("The Builder project model cannot be loaded.\r\n" +
                                                  "The specified path is empty or invalid, " +
                                                  "or the file does not exist anymore or is damaged.\r\n<{0}>", _config.BuilderModelFile));
            }
        }
        #endregion

        #region Model DDi Connection ctx

        /// <summary>
        /// Probes with "select 1" at most once every three seconds: a call at 0 s probes, one at 2
        /// s does nothing, and one at 3 s probes again. On failure the connection is disconnected
        /// and set to null, so GetModelDdiConnection opens a new one.
        /// </summary>
        private void CheckModelDdiConnectionState()
        {
            if (_nextTimeToCheckModelDdiConnection == null || DateTime.Now >= _nextTimeToCheckModelDdiConnection)
            {
                _nextTimeToCheckModelDdiConnection = DateTime.Now.AddSeconds(3);
                if (_modelDdiCnx != null)
                {
                    try
                    {
                        _modelDdiCnx.FirstData("select 1");
                        _modelDdiCnx.AbortIntegration();
                        Trace.WriteLine("*** CheckModelDdiConnectionState -> OK");
                    }
                    catch (Exception ex)
                    {
                        _modelDdiCnx.Disconnect();
                        _modelDdiCnx = null;
                        Trace.WriteLine("*** CheckModelDdiConnectionState -> " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the cached connection or opens one with the configured datasource and the stored
        /// user and password. It then forwards the external identity and the quiet mode, and turns
        /// on stack-change notification when the source reports MDK support as 1. The field is
        /// assigned only after every step succeeds, so a failure rethrows and leaves it null for
        /// the next attempt.
        /// </summary>
        private DDIXLib.IDdi GetModelDdiConnection()
        {
            if (_modelDdiCnx != null)
            {
                return _modelDdiCnx;
            }
            
            DDIXLib.IDdi ddi = new DDIXLib.BothDdiXClass();

            string _modelPwdSS = string.Empty;
            if (_modelPwd != null)
                _modelPwdSS = _modelPwd.ToNonSecureString();  // Anti-pattern ! 

            try
            {
                ddi.Connect(_config.Datasource, _modelUser, _modelPwdSS);
            
                if (ExternallyAuth != null)
                {
                    ddi.SetInfo((short)SetInfoEnum.MI_DDISEC_SETINFO_EXTERNALLY_AUTHENTICATED, this.ExternallyAuth);
                    Trace.WriteLine("*** GetModelDdiConnection() - setInfo::" +
                                    "MI_DDISEC_SETINFO_EXTERNALLY_AUTHENTICATED - " + ExternallyAuth);
                }
                else
                    Trace.WriteLine("*** GetModelDdiConnection() - setInfo::" +
                                    "MI_DDISEC_SETINFO_EXTERNALLY_AUTHENTICATED - ExternallyAuth is null");
            

                try
                {
                    ddi.SetInfo((short)SetInfoEnum.MI_SETINFO_QUIET_MODE, _quietMode);
                }
                catch (NotImplementedException)
                {
                    Trace.WriteLine("*** WARNING *** MI_SETINFO_QUIET_MODE not supported");
                }

                if ((short)ddi.GetInfo((short)GetInfoEnum.MI_DDI_MDK_SUPPORT, 0) == 1)
                    ddi.SetInfo((short)SetInfoEnum.MI_BS_SETINFO_NOTIFY_ALTER_STACK, true);  // = MI_BS_SETINFO_NOTHING by default
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("*** Error in ZalviRo.Data.Ddi.IDdi.BuilderModel.DdiX::GetModelDdiConnection(): {0}",
                                              ex.GetMessage(includeExceptionName: true)));
                throw;
            }
            finally
            {
                // Runs on success and failure alike, so the plain-text copy of the password is
                // always wiped.
                _modelPwdSS.Wipe();
            }

            _modelDdiCnx = ddi;
            return _modelDdiCnx;
        }

        /// <summary>
        /// The first call may open the model connection. Errors are traced and rethrown, leaving
        /// the cache null so a later call tries again.
        /// </summary>
        protected CapabilitySource GetModelDdiCapabilities()
        {
            try
            {
                if (_modelDdiCap == null)
                {
                    DdiConnectionInfos ddiInfos = Helpers.BuildDdiConnectionInfoFromVariant(GetModelDdiConnection().GetInfo((short)DDIXLib.DDI_InfoTypes.INFO_DDICONNECTIONINFORMATIONS, 0));
                    _modelDdiCap = ddiInfos.Capabilities;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(string.Format("*** Error in ZalviRo.Data.Ddi.IDdi.BuilderModel.DdiX::GetModelDdiCapabilities(): {0}", ex.GetMessage(includeExceptionName: true)));
                throw;
            }

            return _modelDdiCap;
        }

        #endregion

        /// <summary>
        /// The order matters. The connection comes first, then the project, which may reload and
        /// reset the cached tables. The SQL is rewritten against that connection before the query
        /// runs.
        /// </summary>
        protected override bool firstData(string SQL)
		{
            using (new SetResetCultureInfo())
            {
                DDIXLib.IDdi ddiCnx = GetModelDdiConnection();

                ZalviRoProject zalviroPrj = GetZalviRoProject();
                ModelSQLBuild sqlB = new ModelSQLBuild(zalviroPrj);
                string newSQLQuery = sqlB.BuildGlobalSQL(SQL, _config.BuilderModelFile, ddiCnx);

                Kernel.OutputDebugString("******* ZalviRo.Data.Ddi.IDdi.BuilderModel *** ddi SQL for ddiCnx.FirstData(): " + newSQLQuery);

                bool result = ddiCnx.FirstData(newSQLQuery);  // Anti-pattern ???
                
                _rowIndex = 0;
                
                // Must be set before updateCurrentSelectSchema, because buildCurrentSelectSchema
                // throws NotSupportedException while the flag is false.
                _queryRunning = true;

                updateCurrentSelectSchema();        // Uniformisation !!!

                return result;
            }
		}

		/// <summary>
		/// Reads the schema of the model connection's current result and keeps it in _schemaTable,
		/// which abortIntegration disposes.
		/// </summary>
		protected override DataTable buildCurrentSelectSchema() // Virtuelle pur !
		{
            if (_queryRunning && _modelDdiCnx != null)
            {
                SchemaBuilder schemaBuilder = new SchemaBuilder();
                _schemaTable = schemaBuilder.BuildSchemaTable(_modelDdiCnx);

                return _schemaTable;
            }

            throw new NotSupportedException();
		}

		protected override short getFieldCount()
		{
            if (_queryRunning)
            {
                // The result of the first call is discarded; only the second call's count is
                // returned.
                _modelDdiCnx.GetFieldCount();  // Apparemment il faut faire ca pour que ... 
                return _modelDdiCnx.GetFieldCount();
            }
            else
                return base.getFieldCount();
        }

		protected override string getData(short index)
		{
            // An active column or table reader takes precedence over a running query. nextData
            // applies the same rule.
            if (hasColumnsOrTableDataReader())
            {
                return getColumnOrTableData(index);
            }

            if (_queryRunning)
            {
                return _modelDdiCnx.GetData(index);
            }

            throw new NotSupportedException();
        }

		protected override DateTime? getDataAsDateTime(int index)
		{
			DateTime? value = null;

			string result = getData((short)index);

			// The NullString sentinel becomes a null date instead of being parsed.
			if (result != Common.Helper.NullString)
			{
				value = Common.Helper.DdiStandardFormatToDateTime(result);
			}

			return value;
		}

		protected override bool nextData()
		{
            if (hasColumnsOrTableDataReader())
            {
                return nextColumnOrTable();
            }

            if (_queryRunning)
            {
                return _modelDdiCnx.NextData();
            }

            throw new NotSupportedException();
        }

		protected override void setQuietMode(bool bQuietMode)
		{
			_quietMode = bQuietMode;
		}

		protected override string[] splitPath(string path)
		{
			return ZalviRo.Data.Helper.SplitPath(path);
		}

		/// <summary>
		/// Uses the same rewrite as firstData but leaves _queryRunning, the row index and the
		/// schema unchanged.
		/// </summary>
		protected override int execDirect(string SQL)
		{
            DDIXLib.IDdi ddiCnx = GetModelDdiConnection();
            return ddiCnx.ExecDirect(new ModelSQLBuild(GetZalviRoProject()).BuildGlobalSQL(SQL, _config.BuilderModelFile, ddiCnx));
		}

		#region Tables and columns

        protected override string getTablesQuery(string path)
		{
            return null;
		}

        /// <summary>
        /// Following a ZalviRo Project Reload Model, in order to have update tables and fields,
        /// called in GetZalviRoProject
        /// </summary>
        internal void ResetCurrentQueriesTables()
        {
            _ZalviRoPrjQueriesTables.DisposeIfDisposable();
            _ZalviRoPrjQueriesTables = null;
        }

        /// <summary>
        /// The project is fetched before the path test, so a model reload can clear the cache even
        /// when the call returns an empty table. For example, '' or 'Q*' returns the query list,
        /// while 'Sales' returns an empty table.
        /// </summary>
        protected override DataTable getTables(string path)
		{
            ZalviRoProject zalviroPrj = GetZalviRoProject();

            // The queries are the model's one level: "" or a mask lists them, a query's path has
            // no tables under it.
            if (path.Trim() != "" && path.IndexOfAny(new[] { '*', '?', '%' }) < 0)
                return Common.Helper.CreateDdiTablesDataTable();

            if (_ZalviRoPrjQueriesTables == null)
                _ZalviRoPrjQueriesTables = BuilderModelTablesInfos.GetQueriesAsTables(zalviroPrj, _config.Datasource);
            
            return _ZalviRoPrjQueriesTables;
		}

        protected override DataTable getColumns(string path)
		{
            // The path, with its delimiter removed, is used directly as the query name.
            string zalviroPrjQuery = path.RemoveDelimiter();
            return BuilderModelTablesInfos.GetQueryColumns(GetZalviRoProject(), zalviroPrjQuery);
        }
		#endregion

		#region Extended DDI support

		/// <summary>
		/// Builds a new descriptor on each call. Only the capabilities come from the model
		/// datasource, through the cache in GetModelDdiCapabilities.
		/// </summary>
		protected override DdiConnectionInfos getConnectionInfos()
		{
            // Provides the model capabilities using GetInfo on original datasource
			// And call GetInfo only once
			
			DdiConnectionInfos connectionInfo = new DdiConnectionInfos();

            connectionInfo.DDIId = DdiConnectionInfos.DdiIds.BUILPRJMOD;
			
			// Read separators
			connectionInfo.MinLevel = 1;
            connectionInfo.MaxLevel = 1;
			
			// Separators
			connectionInfo.Separators = new char[connectionInfo.MaxLevel];
			
			for (int i = 0; i < connectionInfo.MaxLevel; i++)
			{
                connectionInfo.Separators[i] = '.';
			}
			
			// Restrictions 
			connectionInfo.ParserRules.Delimiters = new char[] { '"' }; // Champ données par défaut

			// Reading form 
			connectionInfo.ParserRules.Forms = new List<DdiSmallParserRules.OneForm>();
			connectionInfo.ParserRules.FormsLevel = new List<int>();

			var seqFormBase = new DdiSmallParserRules.OneForm { DdiSmallParserRules.SParserConst.SPARSER_TYPE_DONT_CARE };
			var seqForm = seqFormBase;

			// With MaxLevel at 1 this runs once. FormsLevel becomes [1], and the form starts as a
			// copy of [DONT_CARE] and loses that item. It gets no POINT because i is 0, then gains
			// ID and DONT_CARE, ending as [ID, DONT_CARE]. A second level would give [ID, POINT,
			// ID, DONT_CARE].
			for (int i = 0; i < connectionInfo.MaxLevel; i++)
			{
				connectionInfo.ParserRules.FormsLevel.Add(i + 1);

				DdiSmallParserRules.OneForm newForm = new DdiSmallParserRules.OneForm(seqForm);

                // remove NOTHING3 (suffixing rules with an anchor)
                newForm.RemoveAt(newForm.Count - 1);

                if (i != 0)
					newForm.Add(DdiSmallParserRules.SParserConst.SPARSER_TYPE_POINT);	// one separator

				newForm.Add(DdiSmallParserRules.SParserConst.SPARSER_TYPE_ID);		// a data
                
                newForm.Add(DdiSmallParserRules.SParserConst.SPARSER_TYPE_DONT_CARE);
				
                connectionInfo.ParserRules.Forms.Add(newForm);

				seqForm = newForm;
			}

			// Add here extra support for the DDI, not mandatory
            connectionInfo.Capabilities = GetModelDdiCapabilities();
			connectionInfo.DateLikeNum = true;  // Indispensable pour l'interpretation des dates (s/NUMBER/DATE_LIKE_NUM/)

            return connectionInfo;
		}

        /// <summary>
        /// Reflects only connect and disconnect; the model connection may not be open yet.
        /// </summary>
        protected override bool getConnected()
        {
            return _connected;
        }
        #endregion

        /// <summary>
        /// Answers the delimiter and the two function-list codes here, the latter from the model
        /// connection's own answer. Every other code goes to the base class.
        /// </summary>
        protected override object getInfo(short Info, uint dwReserved)
        {
            switch ((GetInfoEnum)Info)
            {
                case GetInfoEnum.MI_GETINFO_DELIMITOR:   // 20003
                    return "\"";

                // The pattern removes an arrow (->, ,> or =>) together with the name after it. For
                // example, 'F -> "N" "Text"' becomes 'F', a tab, then '"Text"'. The next code gets
                // the same rewrite.
                case GetInfoEnum.MI_GETINFO_INTERFACE_FUNCTIONS_IN_BSTR: // 20011
                    // The formula has to come first: the renaming part is replaced by a tab
                    return System.Text.RegularExpressions.Regex.Replace((string)GetModelDdiConnection().GetInfo(Info, dwReserved),
                                                                        @"\s+[-,=]>\s+""?[^""]+""?\s+""", "\t\"");
                    
                case GetInfoEnum.MI_GETINFO_INTERFACE_FUNCTIONS_IN_STRING2: // 20010
                    return System.Text.RegularExpressions.Regex.Replace((string)GetModelDdiConnection().GetInfo(Info, dwReserved),
                                                                        @"\s+[-,=]>\s+""?[^""]+""?\s+""", "\t\"");
            }
            
            return base.getInfo(Info, dwReserved);
        }

        /// <summary>
        /// Stores identity values for when the connection and project are created. Only the
        /// external identity and MDK support reach an open model connection at once.
        /// </summary>
        protected override void setInfo(short Info, object data)
        {
            switch (Info)
            {
                case (short)SetInfoEnum.MI_SETINFO_SECURE_USERID:   // 11
                    SecureUserID = (string)data;
                    break;

                case (short)SetInfoEnum.MI_DDISEC_SETINFO_EXTERNALLY_AUTHENTICATED:    // 20600
                    // The process have been previously authenticated
                    // this is really the user to consider
                    ExternallyAuth = (string)data;
                    Trace.WriteLine("*** ZalviRo.Data.Ddi.IDdi.BuilderModel::setInfo - MI_DDISEC_SETINFO_EXTERNALLY_AUTHENTICATED - " + ExternallyAuth);
                    
                    // An empty value clears the parsed protocol and user but is not forwarded, so
                    // an open model connection keeps its previous identity.
                    if (String.IsNullOrEmpty(ExternallyAuth))
                    {
                        AuthenticationProtocol = NTAuth.protocol.unknown;
                        ExternallyIdentifiedUser = string.Empty;
                        break;
                    }
                    
                    if (_modelDdiCnx != null)
                        _modelDdiCnx.SetInfo((short)SetInfoEnum.MI_DDISEC_SETINFO_EXTERNALLY_AUTHENTICATED, this.ExternallyAuth);

                    // Parsing comes after storing and forwarding. If it throws, the new value is
                    // already in ExternallyAuth and on any open connection.
                    bool parsingOk = NTAuth.CrackParameter(this.ExternallyAuth, out NTAuth.protocol protocol, out string user);

                    if (parsingOk)
                    {
                        if (protocol == NTAuth.protocol.unknown)
                            throw (new Exception("Unknown protocol during setInfo(20600)."));

                        AuthenticationProtocol = protocol;
                        ExternallyIdentifiedUser = user;
                    }
                    else throw (new Exception("Unrecognized string during setInfo(20600)."));

                    break;

                case (short)SetInfoEnum.MI_SETINFO_PASSWORD:    // 3
					// BothDDICom ne renvoit pas d'erreur si on lui passe une valeur null sur la clé MI_SETINFO_PASSWORD
					string secPwd = (string)data;
					// A null password is stored as an empty secure string, so SecurePassword is
					// never left null by this case.
					if (secPwd != null)
						SecurePassword = secPwd.ToSecureString();
					else
						SecurePassword = (string.Empty).ToSecureString();
                    break;

                case (short)GetInfoEnum.MI_DDI_MDK_SUPPORT:
                    // Opens the model connection if needed so the value is forwarded at once.
                    GetModelDdiConnection().SetInfo((short)GetInfoEnum.MI_DDI_MDK_SUPPORT, data);
                    break;
				case (short)SetInfoEnum.MI_SETINFO_CLIENT_PROCESS_ID:
					_clientProcessID = (uint)data;
					break;
				case (short)SetInfoEnum.MI_SETINFO_CLIENT_THREAD_ID:
					_clientThreadID = (uint)data;
					break;

				default:
                    base.setInfo(Info, data);
                    break;
            }
        }
        
		/// <summary>
		/// Shows the configuration dialog modally, owned by the window for hwnd, and returns null
		/// whatever the dialog result.
		/// </summary>
		protected override object editConfiguration(string configurationName, IntPtr hwnd, object extra)
		{
            IWin32Window window = NativeWindow.FromHandle(hwnd);
		    FormConfig conf = new ZalviRo.Data.Ddi.IDdi.BuilderModel.UI.FormConfig(configurationName);
            conf.ShowDialog(window);

			return null;
		}
    }
}
