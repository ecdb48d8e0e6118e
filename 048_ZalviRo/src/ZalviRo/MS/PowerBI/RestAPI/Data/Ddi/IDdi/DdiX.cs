/*
 * Connects a COM data driver to the Power BI REST API. It reads the catalog and one "select
 * reports" query, and it writes rows into dataset tables. connect loads the named Config, builds a
 * lazily created PowerBIRestClient with a credentials provider, forces a login with GetDatasets
 * and creates the three catalog caches. reconnectIfNeeded repeats this whenever the saved
 * configuration changed or disconnect ran. Reading goes through firstData, then getData and
 * nextData over _currentReader. Writing must follow the order OpenDestinationTable, then
 * WriteDestinationTable per row, then CloseDestinationTable, with rows buffered in _dt and sent in
 * batches.
 */
#pragma warning disable 0169

namespace ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Globalization;
	using System.Linq;
	using System.Net;
	using System.Runtime.InteropServices;
	using System.Security;
	using System.Text.RegularExpressions;
	using System.Threading.Tasks;
	
	using ZalviRo.Core.Strings;
	using ZalviRo.Core.Threading.Tasks;
	using ZalviRo.Data;
	using ZalviRo.Data.Ddi.Common;
	using ZalviRo.Data.Ddi.IDdi;
	using ZalviRo.Data.Microsoft.EntityDataReader;
	using ZalviRo.dordelix.Globalization;
	using ZalviRo.MS.PowerBI.Api.Rest;
	using ZalviRo.MS.PowerBI.Api.Rest.Infrastructure;

	using DdiConnectionInfos = ZalviRo.Data.Ddi.Common.DdiConnectionInfos;

	
	[ComVisible(true)]
	[Guid("794F6137-DED3-4FC9-9CB2-960CF377D343")]
	[ComDefaultInterface(typeof(DDIXLib.IDdi))]
	public class DdiX : DdiXImplHelper, DDIXLib.IDdi, DDIXLib.IFcf, IDisposable
	{
		/// <summary>
		/// Catalog caches created by connect and set to null by disconnect; the internal ones are
		/// also read by TableInfo.
		/// </summary>
		internal DatasetsCache _datasetsCache;
		internal GroupsCache _groupsCache;
		private TablesCache _tablesCache;

		private bool _quietMode;

		private String _configurationName;
		private Config _config;
		private String _user;
		/// <summary>
		/// The same SecureString object the caller passed to connect, so Dispose disposes the
		/// caller's instance, while the password credentials provider gets its own copy.
		/// </summary>
		private SecureString _pass;

		private ICredentialsProvider _credentialsProvider;
		private IPowerBIRestClient _client;

		/// <summary>
		/// Reader and schema table of the current select; abortIntegration disposes both, and
		/// getData, nextData and buildCurrentSelectSchema throw when they are null.
		/// </summary>
		private IDataReader _currentReader;
		public DataTable _currentSchema;

		/// <summary>
		/// Holds the user and refresh token joined by a tab, as produced by
		/// OAuth2GenerateRefreshToken.
		/// </summary>
		private string _lastOAuth2AuthenticationUserTABRefreshToken;

		/// <summary>
		/// Password prefix, matched in any case after leading spaces, that marks the password as a
		/// refresh token instead of a user password.
		/// </summary>
		private const string RefreshTokenPrefix = "rt:";

		/// <summary>
		/// Destination state kept between OpenDestinationTable and CloseDestinationTable: the
		/// resolved group and dataset ids and the buffer of rows not yet sent.
		/// </summary>
		private TableInfo _tableInfo;
		private DataTable _dt;

		/// <summary>
		/// Starts true; disconnect clears it, so the next reconnectIfNeeded call reconnects.
		/// </summary>
		private bool _connected = true;


		#region destructor and disconnect

		/// <summary>
		/// Runs once before the type is first used; the assignment replaces, rather than adds to,
		/// the process-wide protocol setting, so afterwards only TLS 1.2 is enabled.
		/// </summary>
		static DdiX()
		{
			// force TLS 1.2 because we can't do it quite yet ...
			ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
		}

		~DdiX()
		{
			// Runs the full Dispose path, including disconnect, on the finalizer thread.
			Dispose();
		}

		/// <summary>
		/// After this, getData and nextData throw the no-reader exception unless a column or table
		/// listing reader is active.
		/// </summary>
		protected override void abortIntegration()
		{
			if (_currentSchema != null)
			{
				_currentSchema.Dispose();
				_currentSchema = null;
			}
			if (_currentReader != null)
			{
				_currentReader.Dispose();
				_currentReader = null;
			}
		}

		/// <summary>
		/// The client and credentials provider are kept here; only the next connect replaces them.
		/// </summary>
		protected override void disconnect()
		{
			_connected = false;
			if (_config != null)
			{
				_config.Dispose();
				_config = null;
			}
			this._datasetsCache = null;
			this._groupsCache = null;
			this._tablesCache = null;

			// Wipe gets the cached token string, but the field is not set to null, so getInfo code
			// 20012 still returns the same string object.
			if (_lastOAuth2AuthenticationUserTABRefreshToken != null)
				_lastOAuth2AuthenticationUserTABRefreshToken.Wipe();
		}

		#endregion

		#region "Not implemented"
		protected override int execDirect(string SQL)
		{
			throw new NotImplementedException();
		}
		#endregion

		/// <summary>
		/// Only the text "select reports" (any case, nothing else around it) is recognised; any
		/// other SQL throws NotImplementedException after the reconnect check. Returns whether a
		/// first row exists, leaving the reader on it for getData.
		/// </summary>
		protected override bool firstData(string SQL)
		{
			reconnectIfNeeded();

			IPowerBIRestClient2 client = GetClient() as IPowerBIRestClient2;
			if (String.Equals(SQL, "select reports", StringComparison.InvariantCultureIgnoreCase))
			{
				var res = client.GetReports()
					.Select(data => data);

				_currentReader = res.AsDataReader();
				// The schema is taken before Read, so buildCurrentSelectSchema and getFieldCount
				// also work when the report list is empty.
				_currentSchema = _currentReader.GetSchemaTable();
                updateCurrentSelectSchema();
				return _currentReader.Read();
			}
			throw new NotImplementedException();
		}

		/// <summary>
		/// Index is 1-based: getData(1) reads reader column 0. A column or table listing takes
		/// precedence over the select reader, and values are turned into text inside a
		/// SetResetCultureInfo scope.
		/// </summary>
		protected override string getData(Int16 Index)
		{
			using (new SetResetCultureInfo())
			{
				if (hasColumnsOrTableDataReader())
					return getColumnOrTableData(Index);

				if (_currentReader != null)
				{
					object cellValue = _currentReader[Index - 1];
					// A DBNull cell is not null here, so it comes back as DBNull.ToString(), the
					// empty string.
					if (cellValue == null)
						return null;
					return cellValue.ToString();
				}
				else
					throw BuildNoDataReaderException();
			}
		}

		protected override bool nextData()
		{
			// Same precedence as getData: listing reader first, then the select reader.
			if (hasColumnsOrTableDataReader())
				return nextColumnOrTable();

			if (_currentReader != null)
				return _currentReader.Read();

			throw BuildNoDataReaderException();
		}

		protected override void setQuietMode(bool bQuietMode)
		{
			_quietMode = bQuietMode;
		}

		protected override DataTable buildCurrentSelectSchema()
		{
			// Only returns a valid table if a Select was issued
			if (_currentSchema != null)
				return _currentSchema;
			else
				throw BuildNoDataReaderException();
		}

		protected override string[] splitPath(string path)
		{
			// Separator '.' and delimiter '"' match the Separators and ParserRules.Delimiters
			// declared in getConnectionInfos.
			return ZalviRo.Data.Helper.SplitPath(path, '.', '\"');
		}

		protected override string getTablesQuery(string path)
		{
			return null;
		}

		protected override DdiConnectionInfos getConnectionInfos()
		{
			DdiConnectionInfos connectionInfos = new DdiConnectionInfos();
			connectionInfos.DDIId = DdiConnectionInfos.DdiIds.powerbi;
			// Paths have two or three dot-separated levels, the same counts TableInfo accepts.
			connectionInfos.MinLevel = 2;
			connectionInfos.MaxLevel = 3;
			connectionInfos.Separators = new char[connectionInfos.MaxLevel];
			DdiSmallParserRules.OneForm previousForm = null;
			for (int i = 0 ; i < connectionInfos.MaxLevel ; i++)
			{
				connectionInfos.Separators[i] = '.';
			}
			connectionInfos.ParserRules.Delimiters = new char[] { '"' };
			connectionInfos.ParserRules.Forms = new List<DdiSmallParserRules.OneForm>();
			connectionInfos.ParserRules.FormsLevel = new List<int>();
			DdiSmallParserRules.OneForm form0 = new DdiSmallParserRules.OneForm();
			form0.Add(DdiSmallParserRules.SParserConst.eEnd);
			previousForm = form0;
			// Each form is built from the previous one. Its trailing eEnd is removed, a separator
			// is added from the second level on, then an identifier and a new eEnd, so level 1 is
			// eId eEnd, level 2 eId eSep eId eEnd and level 3 eId eSep eId eSep eId eEnd.
			for (int n = 0 ; n < connectionInfos.MaxLevel ; n++)
			{
				connectionInfos.ParserRules.FormsLevel.Add(n + 1);
				DdiSmallParserRules.OneForm form = new DdiSmallParserRules.OneForm(previousForm);
				form.RemoveAt(form.Count - 1);
				if (n != 0)
					form.Add(DdiSmallParserRules.SParserConst.eSep);
				form.Add(DdiSmallParserRules.SParserConst.eId);
				form.Add(DdiSmallParserRules.SParserConst.eEnd);
				connectionInfos.ParserRules.Forms.Add(form);
				previousForm = form;
			}
			connectionInfos.Capabilities.set_ops = CapabilitySource.Set_ops.DDI_SET_OP_READS_SELECT_RETURNS_DDI_DATA;
			connectionInfos.Capabilities.set_ops = connectionInfos.Capabilities.set_ops | CapabilitySource.Set_ops.DDI_SET_OP_INTEGRATION_TABLE_NAMING_OVERLOAD;
			connectionInfos.Capabilities.set_ops = connectionInfos.Capabilities.set_ops | CapabilitySource.Set_ops.DDI_SET_OP_SUMMARY_SQL_WITHOUT_FROM;
			connectionInfos.Capabilities.set_ops = connectionInfos.Capabilities.set_ops | CapabilitySource.Set_ops.DDI_SET_OP_TABLE_WILDCARDS;
			connectionInfos.Capabilities.set_ops = connectionInfos.Capabilities.set_ops | CapabilitySource.Set_ops.DDI_SET_OP_SUMMARY_SQL_WITHOUT_BASE_TABLE;
			connectionInfos.Capabilities.set_ops = connectionInfos.Capabilities.set_ops | CapabilitySource.Set_ops.DDI_SET_OP_EXPORT_SELECT_LIST;
			if ((connectionInfos.Capabilities.set_ops & CapabilitySource.Set_ops.DDI_SET_OP_SUMMARY_SQL_WHERE) == CapabilitySource.Set_ops.DDI_SET_OP_SUMMARY_SQL_WHERE)
				connectionInfos.Capabilities.set_ops = connectionInfos.Capabilities.set_ops ^ CapabilitySource.Set_ops.DDI_SET_OP_SUMMARY_SQL_WHERE;
			// The three description flags are added to every set_ops flag set above.
			connectionInfos.Capabilities.set_ops = connectionInfos.Capabilities.set_ops | (CapabilitySource.Set_ops.DDI_SET_OP_SELECT_RESULT_TABLE_DESCRIPTION_STATISTICS | CapabilitySource.Set_ops.DDI_SET_OP_SELECT_RESULT_TABLE_DESCRIPTION_ROWCOUNT | CapabilitySource.Set_ops.DDI_SET_OP_SELECT_RESULT_TABLE_DESCRIPTION_OPEN_CRITERIA);
			connectionInfos.NativeDateFormat = @"yyyy-mm-dd 00:00:00";
			connectionInfos.NativeTimeStampFormat = @"yyyy-mm-dd HH:MM:SS.NNNNNN";
			connectionInfos.Capabilities.summary = connectionInfos.Capabilities.summary | CapabilitySource.Summary.DDI_SUM_SORT_STANDARD;
			connectionInfos.Capabilities.specific = connectionInfos.Capabilities.specific | CapabilitySource.Specific.DDI_SPEC_READS_SELECT_RETURNS_STANDARDIZED_FORMAT_FOR_DATETIMES;
			connectionInfos.Capabilities.aggregation_ops = connectionInfos.Capabilities.aggregation_ops | CapabilitySource.Aggregation_ops.DDI_AGG_AGG_NODE;
			// Clears only the separate-headers bit and keeps any other aggregation flags.
			connectionInfos.Capabilities.aggregation_ops = connectionInfos.Capabilities.aggregation_ops & (~CapabilitySource.Aggregation_ops.DDI_AGG_EXPORTED_SEPARATE_HEADERS);
			return connectionInfos;
		}

		protected override bool getConnected()
		{
			return _connected;
		}

		protected override DateTime? getDataAsDateTime(int index)
		{
			throw new NotImplementedException();
		}

		/// <summary>
		/// GetSchemaTable gives one row per result column, so the schema's row count is the field
		/// count; without a select it reports 0 instead of throwing.
		/// </summary>
		protected override Int16 getFieldCount()
		{
			if (hasColumnsOrTableDataReader())
				return base.getFieldCount();
			if (_currentSchema != null)
				return (Int16)_currentSchema.Rows.Count;
			else
				return 0;
		}

		protected override DataTable getTables(string path)
		{
			return InternalGetTables(path);
		}

		protected override DataTable getColumns(string path)
		{
			reconnectIfNeeded();

			throw new NotImplementedException();
		}

		/// <summary>
		/// Order matters: the config must be loaded before GetClient reads it, and _client and
		/// _credentialsProvider are reset so the new user and password are used. _connected and the
		/// caches are set only after GetDatasets succeeds, so a failed login leaves them as they
		/// were. loadConfig keeps an already loaded config; reconnectIfNeeded disposes it first.
		/// </summary>
		protected override void connect(string ConfigurationName, string User, SecureString Password)
		{
			_configurationName = ConfigurationName;
			User = ZalviRo.dordelix.Strings.Helper.EmptyIfNull(User).Trim();
			_user = User;
			_pass = Password;
			loadConfig();
			_client = null;
			_credentialsProvider = null;
			var client = GetClient();
			// Ensure login done
			client.GetDatasets();
			_connected = true;
			// With DisableCatalogCache each cache gets an expiration delay of 0 minutes, otherwise
			// 1.
			_datasetsCache = new DatasetsCache(_config.DisableCatalogCache ? 0: 1);
			_groupsCache = new GroupsCache(_config.DisableCatalogCache ? 0 : 1);
			_tablesCache = new TablesCache(_config.DisableCatalogCache ? 0 : 1);
		}

		/// <summary>
		/// Opens the configuration dialog through a COM object created by ProgID and always returns
		/// null; a missing registration raises a COMException.
		/// </summary>
		protected override Object editConfiguration(string configurationName, IntPtr hwnd, Object extra)
		{
			Type computedColumnsDesignerType = Type.GetTypeFromProgID("ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.UI.DdiConfigurationX");
			if (null == computedColumnsDesignerType)
			{
				throw new COMException("Progid not found: ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi.UI.DdiConfigurationX");
			}
			IDdiConfigurationDefinitionLib.IDdiConfiguration	computedColumnsDesigner	= (IDdiConfigurationDefinitionLib.IDdiConfiguration)Activator.CreateInstance(computedColumnsDesignerType);
			computedColumnsDesigner.EditConfiguration(configurationName, hwnd, extra);
			return null;
		}

        protected override Object getInfo(Int16 Info, UInt32 dwReserved)
		{
			ZalviRo.Data.Ddi.Common.GetInfoEnum getInfo = (ZalviRo.Data.Ddi.Common.GetInfoEnum)Info;
			switch (getInfo)
			{
				//We keep 20012 because some client may use it, but it's no longer used in DDIManager
				case (ZalviRo.Data.Ddi.Common.GetInfoEnum)20012:
					return _lastOAuth2AuthenticationUserTABRefreshToken;
				// Needs a prior connect. It returns the client's authorization value and tenant id
				// joined by a tab; the first part is empty when Authorization is null.
				case (ZalviRo.Data.Ddi.Common.GetInfoEnum)DdiCom4.GetInfoCode.InfoTypeDdisAccessToken:
					if (_client == null)
						throw new ArgumentNullException("_client", "Please connect with Power BI before requestion an Access Token");
					IPowerBIRestClient2 c2 = _client as IPowerBIRestClient2;
					return $"{c2.Authorization?.ToString()}\t{c2.TenantId}";
			}
            return base.getInfo(Info, dwReserved);
		}

        protected override void setInfo(Int16 Info, object data)
		{
			// For the refresh-token code, data is taken as the configuration name. The cached
			// config is disposed so OAuth2GenerateRefreshToken loads it again for that name, and
			// the call blocks until the authorization task finishes. Other codes go to the base
			// class.
			if (Info == (Int16)ZalviRo.Data.Ddi.Common.SetInfoEnum.SetInfoTypeTABRefreshTokenAfterOAuth2Authentication)
			{
				// TABRefreshTokenAfterOAuth2Authentication is actually a refreshtoken
				_configurationName = data as string;
				if (_config != null)
				{
					_config.Dispose();
					_config = null;
				}
				_lastOAuth2AuthenticationUserTABRefreshToken = TasksUtilities.RunTaskFromSynchronousMethod(() => OAuth2GenerateRefreshToken());
			}
			else
				base.setInfo(Info, data);
		}

		/// <summary>
		/// Authorizes against the Azure endpoints with the config's tenant, client id, secret and
		/// proxy (empty when the proxy is disabled). It returns the token's user and its refresh
		/// token joined by a tab.
		/// </summary>
		private async Task<string> OAuth2GenerateRefreshToken()
		{
			loadConfig();
			ZalviRo.OAuth2.Client.TokensManager.AzureTokenManager tokenManager = new ZalviRo.OAuth2.Client.TokensManager.AzureTokenManager();
			 string tokenDataKeyInTokenDataMap = new Guid().ToString("N");
			var tokenData = await tokenManager.AuthorizeNativeApp(
				_config.TenantId,
				tokenDataKeyInTokenDataMap,
				ZalviRo.OAuth2.Client.TokensManager.AzureTokenManager.AzureTokenEndpoint,
				_config.ClientId,
				_config.ClientSecret,
				_config.WebProxyEnabled ? _config.WebProxy : string.Empty,
				ZalviRo.OAuth2.Client.TokensManager.AzureTokenManager.AzureAuthorizeEndpoint,
				ZalviRo.OAuth2.Client.TokensManager.AzureTokenManager.PowerBIScopes,
				null,
				null);

			var tokenDataKV = tokenManager.TokenDataMap[tokenDataKeyInTokenDataMap];

			return tokenData.GetUserFromToken() + "\t" + tokenData.RefreshToken;
		}

		
		#region DISPOSE

		public override void Dispose()
		{
			Dispose(true);
		}

		private bool _disposed;

		/// <summary>
		/// base.Dispose runs on every call; disconnect and the release of the config and password
		/// run only the first time, guarded by _disposed.
		/// </summary>
		void Dispose(bool disposing)
		{
			base.Dispose();
			if (!_disposed)
			{
				disconnect();
				_disposed = true;
				if (_config != null)
				{
					_config.Dispose();
					_config = null;
				}
				if (_pass != null)
				{
					_pass.Dispose();
					_pass = null;
				}
			}
		}

		#endregion
		
		// In case the user configuration changed, we have to reconnect this DDI with the new config
		private void reconnectIfNeeded()
		{
			// Reconnects only when a configuration name is known and the config is missing,
			// differs from the saved one, or disconnect has run; the stored user and password are
			// reused.
			if (_configurationName != null && (_config == null || _config.MatchesSavedConfig(_configurationName) == false || !this._connected))
			{
				if (_config != null)
				{
					_config.Dispose();
					_config = null;
				}
				loadConfig();
				connect(_configurationName, _user, _pass);
			}
		}

		/// <summary>
		/// Keeps an existing config; callers that need a fresh one dispose and null _config first.
		/// </summary>
		private void loadConfig()
		{
			if (_config == null)
			{
				_config = new Config(_configurationName);
			}
		}

		/// <summary>
		/// Built once and cached until connect resets it. A password that starts with "rt:" after
		/// leading spaces, in any case, becomes a refresh-token provider holding the trimmed text
		/// after the three-character prefix. Otherwise the user name and a copy of the password are
		/// used. Both plain-text strings go to Wipe in finally, even if building the provider
		/// throws.
		/// </summary>
		private ICredentialsProvider GetCredentialsProvider()
		{
			if (_credentialsProvider == null)
			{
				String passString = null;
				String refreshTokenString = null;
				try
				{
					passString = _pass.ToNonSecureString().TrimStart(' ');
					passString = passString.TrimStart(' ');
					if (passString.ToLower().StartsWith(RefreshTokenPrefix))
					{
						refreshTokenString = passString.SmartSubString(RefreshTokenPrefix.Length).Trim();
						_credentialsProvider = new RefreshTokenProvider
						{
							RefreshToken = refreshTokenString.ToSecureString(true)
						};
					}
					else
						_credentialsProvider = new CredentialsProvider
						{
							// So that we can use the client from the ddicontext, while the
							// other thread has reloaded a new config (a new _pass, too).
							UserName = _user,
							Password = _pass.Copy()
						};
				}
				finally
				{
					if (passString != null)
						passString.Wipe();
					if (refreshTokenString != null)
						refreshTokenString.Wipe();
				}
			}

			return _credentialsProvider;
		}

		/// <summary>
		/// Needs loadConfig to have run, because _config is read directly. When the proxy is
		/// enabled it is set on the static DefaultWebProxy on every call, so it applies to all
		/// clients in the process.
		/// </summary>
		internal IPowerBIRestClient GetClient()
		{
			// if webproxy is not empty update the default web proxy...
			if (_config.WebProxyEnabled && !String.IsNullOrWhiteSpace(_config.WebProxy))
			{
				PowerBIRestClient.DefaultWebProxy = new WebProxy(_config.WebProxy);
			}

			// The client and its credentials provider are built once per connect and then reused;
			// later config changes reach the client on the next connect.
			if (_client == null)
			{
				_client = new PowerBIRestClient(_config.TenantId)
				{
					ClientId = _config.ClientId
				};
				_client.ClientId = _config.ClientId;
				_client.ClientSecret = _config.ClientSecret;
				_client.RedirectUri = "https://login.live.com/oauth20_desktop.srf";
				_client.CredentialsProvider = GetCredentialsProvider();
			}

			return _client;
		}

		/// <summary>
		/// Returns catalog rows of quoted path and description. The level picks what is listed: 0
		/// lists root datasets and groups. 1 treats the first segment as a dataset and lists its
		/// tables, and, unless noDatasetInGroup is set, also as a group and lists its datasets. 2
		/// lists the tables of group.dataset. Any other level throws NotImplementedException.
		/// </summary>
		private DataTable InternalGetTables(String path, bool noDatasetInGroup = false, bool forceLevelMinus1 = false)
		{
			string[] splitPathResult;
			string maskForLike;
			string[] tableAndDatasetNames;
			string[] trimmedFullPath;
			string foundDatasetId;
			string foundGroupId;
			int removeLevel;
			bool hasWildCardInPath;
			IPowerBIRestClient client;

			reconnectIfNeeded();

			DataTable dt = ZalviRo.Data.Ddi.Common.Helper.CreateDdiTablesDataTable();
			path = path.Trim();
			// An empty path is treated as "*".
			if ("" == path)
			{
				path = "*";
			}

			removeLevel = getTableNameLevel(path);
			splitPathResult = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(splitPath(path));
			trimmedFullPath = ZalviRo.Data.Helper.AddDelimitersOnPath(splitPathResult);
			maskForLike = String.Join(".", trimmedFullPath).ToLower(CultureInfo.InvariantCulture);

			// tableAndDatasetNames is the same array as splitPathResult, so a "*" written below is
			// also seen by the wildcard scan. maskForLike was built earlier and still holds the
			// original path.
			tableAndDatasetNames = splitPathResult;
			if (forceLevelMinus1)
			{
				if (tableAndDatasetNames.Length > 1)
					tableAndDatasetNames[tableAndDatasetNames.Length - 1] = "*";
				else if (tableAndDatasetNames.Length > 0)
					tableAndDatasetNames[0] = "*";
			}

			hasWildCardInPath = false;
			// The assignment in the condition records whether a wildcard was found. The first
			// wildcard segment lowers the level by one, so the parent is listed and then filtered
			// by maskForLike.
			for (int i = 0; i < splitPathResult.Count(); i++)
				if (hasWildCardInPath = ZalviRo.Data.Ddi.Common.Helper.ContainsWildCards(splitPathResult[i]))
				{
					--removeLevel;
					break;
				}

			client = GetClient();

			switch (removeLevel)
			{
				case 0:
					DatasetsCacheValue dscv = _datasetsCache.Lookup(client);
					if (dscv != null)
						foreach (IPBIDataset dataset in dscv.Datasets)
						{
							dt.Rows.Add(new object[] {
								"\"" + dataset.name + "\"",
								"Dataset (" + dataset.id + ")"
							});
						}
					GroupsCacheValue gscv = _groupsCache.Lookup(client);
					if (gscv != null)
						foreach (IPBIGroup group in gscv.Groups)
						{
							dt.Rows.Add(new object[] {
								"\"" + group.name + "\"",
								"Group (" + group.id + ")"
							});
						}
					break;
				case 1:
					foundDatasetId = _datasetsCache.GetDatasetId(client, tableAndDatasetNames[0]);
					if (foundDatasetId != null)
					{
						TablesCacheValue tablesCacheValue = _tablesCache.Lookup(client, foundDatasetId);

						if (tablesCacheValue != null)
							foreach (IPBITable table in tablesCacheValue.Tables)
							{
								dt.Rows.Add(new object[] {
									trimmedFullPath[0] + ".\"" + table.name + "\"",
									"Table"
								});
							}
					}
					if (!noDatasetInGroup)
					{
						foundGroupId = _groupsCache.GetGroupId(client, tableAndDatasetNames[0]);
						if (foundGroupId != null)
						{
							DatasetsCacheValue datasetsCacheValue = _datasetsCache.Lookup(client, foundGroupId);

							if (datasetsCacheValue != null)
								foreach (IPBIDataset dataset in datasetsCacheValue.Datasets)
								{
									dt.Rows.Add(new object[] {
										trimmedFullPath[0] + ".\"" + dataset.name + "\"",
									"Dataset (" + dataset.id + ")"
								});
								}
						}
					}
					break;
				case 2:
					foundGroupId = _groupsCache.GetGroupId(client, tableAndDatasetNames[0]);
					if (foundGroupId != null)
					{
						foundDatasetId = _datasetsCache.GetDatasetId(client, tableAndDatasetNames[1], foundGroupId);
						if (foundDatasetId != null)
						{
							TablesCacheValue tablesCacheValue = _tablesCache.Lookup(client, foundDatasetId, foundGroupId);

							if (tablesCacheValue != null)
								foreach (IPBITable table in tablesCacheValue.Tables)
								{
									dt.Rows.Add(new object[] {
										trimmedFullPath[0] + "." + trimmedFullPath[1] + ".\"" + table.name + "\"",
										"Table"
									});
								}
						}
					}
					break;
				default:
					throw new NotImplementedException();
			}

			if (dt != null && hasWildCardInPath)
			{
				// Both the quoted path in column 0 and the mask are lower-cased, so matching
				// ignores case.
				var rowsForPath = from data in dt.AsEnumerable()
				                  where data[0].ToString().ToLower(CultureInfo.InvariantCulture).Like(maskForLike)
				                  select data;
				DataTable filteredDt;
				List<DataRow> dataRows = rowsForPath.ToList();
				filteredDt = ZalviRo.Data.Ddi.Common.Helper.CreateDdiTablesDataTable();
				dataRows.ForEach(data => filteredDt.Rows.Add(new object[] { data[0], data[1] }));
				dt.Dispose();
				dt = filteredDt;
			}

			if (dt != null)
			{
				// Rows come back sorted by path ascending; ToTable copies them into a new table.
				DataView dv = dt.DefaultView;
				dv.Sort = ZalviRo.Data.Ddi.Common.Helper.DDI_TABLE_DT_path + " asc";
				dt = dv.ToTable();
			}
			return dt;
		}

		internal string[] SplitPath(string path)
		{
			return splitPath(path);
		}

		/// <summary>
		/// Called after CreateDataset and before TableInfo resolves the new dataset's id.
		/// </summary>
		private void ClearCaches()
		{
			_datasetsCache.Clear();
			_tablesCache.Clear();
			_groupsCache.Clear();
		}
		#region DDIX

		private Exception BuildNoDataReaderException()
		{
			return new ArgumentNullException("_currentReader", "No data reader currently exists");
		}

		/// <summary>
		/// Only the part before the first comma is checked, without looking inside groups. A 404
		/// protocol error is answered like an empty result, and other errors propagate. An empty or
		/// all-comma name throws IndexOutOfRangeException.
		/// </summary>
		public Int16 CheckDestinationTable(string TableName)
		{
			try
			{
				string path = TableName.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries)[0];
				DataTable dt = InternalGetTables(
					path,
					true, // dataset or table can't be in group
					true  // dataset or table can be at level -1
					// ex: foo
					// - dataset foo
					// - group g1, dataset foo
					// - dataset baz, table foo
					// etc.
				);

				if (dt.Rows.Count > 0)
					return 3; // Exists

				return 1; // NotANative
			}
			catch (PBIWebException e)
			{
				if (e.Status == WebExceptionStatus.ProtocolError)
				{
					HttpWebResponse res = e.Response as HttpWebResponse;
					if (res != null && res.StatusCode == HttpStatusCode.NotFound)
						return 1;
				}
				throw;
			}
		}

		/// <summary>
		/// Resolves a destination path to ids through the catalog caches: two segments are
		/// dataset.table and three are group.dataset.table, and any other count throws. An unknown
		/// group throws, while a null DatasetId makes OpenDestinationTable create the dataset.
		/// </summary>
		class TableInfo
		{
			#region PROPERTIES
			public String DatasetName { get; set; }
			public String GroupName { get; set; }
			public String GroupId { get; set; }
			public String DatasetId { get; set; }
			public String TableName { get; set; }
			#endregion

			public TableInfo(DdiX ddiX, string path)
			{
				var fields = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(ddiX.SplitPath(path)); // fields[0] => group name, ...
				var client = ddiX.GetClient();

				switch (fields.Length)
				{
					case 2:
						GroupName = null;
						GroupId = null;
						DatasetName = fields[0];
						TableName = fields[1];
						break;
					case 3:
						GroupName = fields[0];
						GroupId = ddiX._groupsCache.GetGroupId(client, fields[0]);
						if (GroupId == null)
							throw new Exception($"group id not found for [{path}].");
						DatasetName = fields[1];
						TableName = fields[2];
						break;
					default:
						throw new Exception($"[{path}] is not a valid table path.");
				}
				DatasetId = ddiX._datasetsCache.GetDatasetId(client, DatasetName, GroupId);
			}
		}

		
		public void CloseDestinationTable(bool bAttemptRollback)
		{
			// Sends any rows still buffered before the buffer is released.
			Write();
			if (_dt != null)
			{
				_dt.Dispose();
				_dt = null;
			}
		}

		public void Free()
		{
		}

		/// <summary>
		/// Name is a comma list: the first entry is the destination path and the others are extra
		/// tables for a new dataset. Mode keeps only its low six bits, so 66 becomes 2. A missing
		/// dataset forces Mode 2, which creates the dataset with all tables; an existing dataset
		/// turns a requested 2 into 5, so it is not recreated. Mode 3 empties the table first, and
		/// every mode except 2 then pushes the current column schema.
		/// </summary>
		public void OpenDestinationTable(Int16 Mode, string Name, string Desc, Object Fields, Object Users)
		{
			var NameSplit = Name.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
			var nameWithoutCommas = NameSplit[0];
			var initialFields = (Fields as object[]).Select(data => data as DDIXCOLLLib.IDdiOneFieldDescription);

			Mode &= 63;

			_tableInfo = new TableInfo(this, nameWithoutCommas);
			var removeLevel = getTableNameLevel(nameWithoutCommas);
			var client = GetClient();
			if (_tableInfo.DatasetId == null)
			{
				Mode = 2;
			}
			else if (Mode == 2)
			{
				Mode = 5;
			}

			string[] extraTables = NameSplit
				.Skip(1)
				.Where(data => data != _tableInfo.TableName && !String.IsNullOrWhiteSpace(data))
				.Select(data => data.Trim())
				.ToArray();
			var dataSet = CreateDataSet(_tableInfo, initialFields.ToArray(), extraTables);
			_dt = dataSet.Tables[0];

			if (Mode != 2)
			{
				if (Mode == 3)
				{
					//Clear Table
					client.DeleteRows(_tableInfo.DatasetId, _tableInfo.TableName, _tableInfo.GroupId);
				}
			}
			else
			{
				// Better to delegate to the presentation client in order to let him build the model in the "best way"
				client.CreateDataset(dataSet, _tableInfo.GroupId);
				// Caches are cleared and TableInfo is rebuilt so the id of the newly created
				// dataset can be found.
				ClearCaches();
				_tableInfo = new TableInfo(this, nameWithoutCommas);
				if (_tableInfo.DatasetId == null)
					throw new Exception($"dataset id not found for [{Name}] (the [{_tableInfo.DatasetName}] Dataset probably already exists, and it is not possible to add a table to an existing Dataset).");
			}

			if (Mode != 2)
			{
				client.UpdateTableSchema(_tableInfo.DatasetId, _dt, _tableInfo.GroupId);
			}

			InitializeConversionFunctions(initialFields.ToArray());
		}


		/// <summary>
		/// Builds the DataSet whose first table mirrors the fields in order, which
		/// WriteDestinationTable relies on. Date types map to DateTime, 16- and 32-bit integers to
		/// Int64, and quantity, float and percentage to Double; anything else maps to String.
		/// InitializeConversionFunctions must use the same mapping.
		/// </summary>
		private DataSet CreateDataSet(TableInfo tableInfo, DDIXCOLLLib.IDdiOneFieldDescription[] fields, string[] extraTables)
		{
			DataSet dataSet = new DataSet(tableInfo.DatasetName);
			DataTable dataTable = new DataTable(tableInfo.TableName);
			dataSet.Tables.Add(dataTable);
			HashSet<String> fieldNames = new HashSet<String>();

			foreach (var field in fields)
			{
				Type type;
				switch (field.Type)
				{
					case (int)DdiColumnType.ddiDate:
					case (int)DdiColumnType.ddiDatetime:
						type = typeof(DateTime);
						break;
					case (int)DdiColumnType.ddiInt16:
					case (int)DdiColumnType.ddiInt32:
						type = typeof(Int64);
						break;
					case (int)DdiColumnType.ddiQuantity:
					case (int)DdiColumnType.ddiFloat64:
					case (int)DdiColumnType.ddiPercentage:
						type = typeof(Double);
						break;
					default:
						type = typeof(String);
						break;
				}
				// Field name
				string fieldName = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(field.Name, '"');
				// Dots and quotes become underscores. A repeated name gets a numeric suffix
				// starting at 2, so fields A, A, A become A, A_2, A_3.
				fieldName = fieldName.Replace(".", "_").Replace("\"", "_");
				var prefix = fieldName;
				int uniqueness = 1;

				while (fieldNames.Contains(fieldName)) // PowerBI does not allow several columns with the same name.
					fieldName = prefix + "_" + (++uniqueness);
				fieldNames.Add(fieldName);

				dataTable.Columns.Add(fieldName, type);
			}

			// Datasets must contains a 'FIELD1' and 'SAL' columns, even if not used
			foreach (string tableName in extraTables)
			{
				if (!dataSet.Tables.Contains(tableName))
				{
					dataTable = new DataTable(ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(tableName, '"'));
					dataSet.Tables.Add(dataTable);
                    dataTable.Columns.Add("Field1", typeof(string));
					dataTable.Columns.Add("SAL", typeof(Int32));
				}
			}

			return dataSet;
		}

		/// <summary>
		/// One converter per destination column, indexed like _dt's columns.
		/// </summary>
		Func<String, Object>[] _conversionFunctions;
		void InitializeConversionFunctions(DDIXCOLLLib.IDdiOneFieldDescription[] fields)
		{
			_conversionFunctions = new Func<String, Object>[fields.Length];
			for (int i = 0 ; i < fields.Length ; i++)
			{
				switch (fields[i].Type)
				{
					case (int)DdiColumnType.ddiDate:
					case (int)DdiColumnType.ddiDatetime:
						_conversionFunctions[i] = StringToDateTime;
						break;
					case (int)DdiColumnType.ddiInt16:
					case (int)DdiColumnType.ddiInt32:
						_conversionFunctions[i] = StringToInt64;
						break;
					case (int)DdiColumnType.ddiQuantity:
					case (int)DdiColumnType.ddiFloat64:
					case (int)DdiColumnType.ddiPercentage:
						_conversionFunctions[i] = StringToDouble;
						break;
					default:
						_conversionFunctions[i] = StringToString;
						break;
				}
			}
		}

		Object StringToDateTime(String s)
		{
			// Every converter maps null and the DDI null string to DBNull.Value before parsing.
			if (s == null || ZalviRo.Data.Ddi.Common.Helper.IsDdiNullString(s))
				return DBNull.Value;
			return ZalviRo.Data.Ddi.Common.Helper.DdiStandardFormatToDateTime(s);
		}

		Object StringToInt64(String s)
		{
			if (s == null || ZalviRo.Data.Ddi.Common.Helper.IsDdiNullString(s))
				return DBNull.Value;
			return Int64.Parse(s);
		}

		Object StringToDouble(String s)
		{
			if (s == null || ZalviRo.Data.Ddi.Common.Helper.IsDdiNullString(s))
				return DBNull.Value;
			// Invariant culture, so "1.5" reads as 1.5 whatever the user's locale.
			return Double.Parse(s, CultureInfo.InvariantCulture);
		}

		Object StringToString(String s)
		{
			if (s == null || ZalviRo.Data.Ddi.Common.Helper.IsDdiNullString(s))
				return DBNull.Value;
			return s;
		}

		/// <summary>
		/// data must be a string array with no more values than there are columns; value i goes
		/// through converter i. When 1000 rows are already buffered they are sent first, so the
		/// 1001st call flushes 1000 rows and then buffers its own.
		/// </summary>
		public void WriteDestinationTable(Object data)
		{
			if (_dt.Rows.Count >= 1000)
				Write();

			String[] values = data as String[];
			var row = _dt.NewRow();
			for (int i = 0 ; i < values.Length ; i++)
			{
				row[i] = _conversionFunctions[i](values[i]);
			}
			_dt.Rows.Add(row);
		}

		/// <summary>
		/// Does nothing without a buffer or rows. Rows are cleared after AddRows so they are not
		/// sent twice.
		/// </summary>
		private void Write()
		{
			if (_dt == null || _dt.Rows.Count <= 0)
				return;
			var client = GetClient();
			client.AddRows(_tableInfo.DatasetId, _dt, _tableInfo.GroupId);
			_dt.Rows.Clear();
		}

		#endregion
	}
}
