/*
 * Connects a tabular data provider to a DDI-style query interface. The flow is connect, then table
 * and column browsing, then queries through firstData, getData and nextData. connect builds a
 * connection provider and a tabular provider from a named configuration and the caller's
 * credentials. firstData parses the SQL and executes it through both providers to get the final
 * SQL. That SQL goes to the underlying DDI connection, and its rows are read through a data
 * reader. Each instance registers under a numeric id in a static map, so a cancel request received
 * by any instance of the same closed generic type can reach the one running the query.
 * abortIntegration releases per-query state and disconnect also releases the providers, so connect
 * must come before browsing or querying.
 */
namespace ZalviRo.TabularData.Ddi.IDdi
{
	using System;
	using System.Collections.Generic;
	using System.Data;
	using System.Data.Common;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;
	using System.Runtime.InteropServices;
	using System.Runtime.Remoting;
	using System.Runtime.Remoting.Messaging;
	using System.Security;
	using System.Security.Principal;
	using System.Threading;

	using IDdiConfigurationDefinitionLib;

	using ZalviRo.Configuration.Common;
	using ZalviRo.Core;
	using ZalviRo.Core.Collections.Specialized;
	using ZalviRo.Core.Strings;
	using ZalviRo.Core.Configuration;
	using ZalviRo.Core.Win32;
	using ZalviRo.dordelix.Globalization;
	using ZalviRo.dordelix.AssemblyResolver;
	using ZalviRo.Data;
	using ZalviRo.Data.Ddi.Common;
	using ZalviRo.Data.Ddi.SqlServer;
	using ZalviRo.Data.Ddi.IDdi.DataProvider;
	using ZalviRo.TabularData.Caching.Metadata;
	using ZalviRo.TabularData.Caching.Provider;
	using ZalviRo.TabularData.Caching.Provider.Orm;
	using ZalviRo.TabularData.Common;
	using ZalviRo.TabularData.Credentials;
	using ZalviRo.TabularData.Ddi.IDdi.Cpp;
	using ZalviRo.TabularData.Metadata;	
	using ZalviRo.TabularData.OrmCache;
	using ZalviRo.TabularData.OrmCache.Config;
	using ZalviRo.TabularData.Provider;
	using ZalviRo.TabularData.Sql;

	using static ZalviRo.dordelix.Misc.Converter;
	using static ZalviRo.Data.Ddi.NTAuth;

	/// <summary>
	/// TConfig needs a parameterless constructor because GetConfiguration creates it with new
	/// TConfig(). Subclasses supply the provider factory, the provider configuration, the DDI id
	/// and the configuration editor's ProgID.
	/// </summary>
	public abstract class DdiX<TConfig> : ZalviRo.Data.Ddi.IDdi.DdiXImplHelper, 
		DDIXLib.IDdi, 
		ISqlServerConnectionProviderConnectionInfo, 
		IDisposable
		where TConfig : Config, new()
	{
		private static Dictionary<long, WeakReference<DdiX<TConfig>>> _mapId2DdiX = new Dictionary<long, WeakReference<DdiX<TConfig>>>();
		private static long _nextID = 0;

		private bool _queryRunning = false;
		private long _myID = 0;
		private string _configurationName;
		protected TConfig _config;
		protected IProvider _tabularDataProvider;
		private bool _quietMode;
		private DbConnectionProvider _dbConnectionProvider;
		protected Dictionary<int, string[]> _mapLevelToFilterForGetTables = new Dictionary<int, string[]>();

		private bool GetCancelFlag()
		{
			// The flag lives in TabularDataThreadLocalData, not in this instance. firstData checks
			// it before parsing, and the error paths reset it to false.
			return TabularDataThreadLocalData.GetCancelFlag();
		}

		private void SetCancelFlag(bool flag = true, Guid? runningThreadGuid = null)
		{
			// Defaults to setting the flag. runningThreadGuid comes from the cancel string handled
			// in setInfo and identifies the thread whose query is cancelled.
			TabularDataThreadLocalData.SetCancelFlag(flag, runningThreadGuid);
		}

		private IParsedSql __parsedSql_USE_THE_ParsedSql_property_Instead_or_lock_this = null;
		private IParsedSql ParsedSql
		{
			get
			{
				// The lock is needed because setInfo on another instance can read this value to
				// call Cancel while the owning thread assigns or disposes it.
				lock (this)
				{
					return __parsedSql_USE_THE_ParsedSql_property_Instead_or_lock_this;
				}
			}
			set
			{
				lock (this)
				{
					__parsedSql_USE_THE_ParsedSql_property_Instead_or_lock_this = value;
				}
			}
		}

		private IExecutedSql _executedSql;
		private DbDataReader _reader; // for first data / next data
		private string _currentUser;
		private SecureString _currentPassword;
		private GarbageCollector _ormCacheGarbageCollector;

		protected string SecureUserID { get; private set; }
		protected SecureString SecurePassword { get; private set; }
		protected protocol AuthenticationProtocol { get; private set; }
		protected string ExternallyIdentifiedUser { get; private set; }

		private List<ITDCExportedTable> _exportedTables;
		protected uint _clientProcessID;
		protected uint _clientThreadID;

		private static SimpleCurrentDomainAssemblyResolver assemblyResolver;

		protected abstract IProviderProvider GetProviderProvider();
		protected abstract ZalviRo.TabularData.Config.IConfiguration GetTabularDataProviderConfiguration(string configurationName);
		protected abstract DdiConnectionInfos.DdiIds GetDdiID();
		protected abstract string GetConfigProgID();

		public delegate void SecureUserIDChangedHandler(object sender, SecureUserIDChangedEventArgs e);
		public event SecureUserIDChangedHandler OnSecureUserIDChanged;

		public delegate void SecurePasswordChangedHandler(object sender, SecurePasswordChangedEventArgs e);
		public event SecurePasswordChangedHandler OnSecurePasswordChanged;

		public delegate void ExternallyAuthenticatedUserStringChangedHandler(object sender, ExternallyAuthenticatedUserStringChangedEventArgs e);
		public event ExternallyAuthenticatedUserStringChangedHandler OnExternallyAuthenticatedUserStringChanged;

		static object _lockObj;


		/// <summary>
		/// WARNING: DO NOT USE DIRECTLY, even not in the same class, use Static....Error properties instead
		/// </summary>
		private static Exception _DONT_USE_DIRECTLY_staticInitializationError;

		private static Exception StaticInitializationException
		{
			get
			{
				// The lock object is created in the static constructor before anything can store
				// an error here.
				lock (_lockObj)
				{
					return _DONT_USE_DIRECTLY_staticInitializationError;
				}
			}
			set
			{
				lock (_lockObj)
				{
					_DONT_USE_DIRECTLY_staticInitializationError = value;
				}
			}
		}

		static DdiX()
		{
			// The resolver must exist before any other step so that zalviro.*.dll assemblies in
			// the provider's folder can be resolved while the log and cache configuration are
			// loading.
			assemblyResolver = new SimpleCurrentDomainAssemblyResolver(Path.GetDirectoryName(Assembly.GetAssembly(typeof(DbConnectionProvider)).Location), "zalviro.*.dll", "zalviro.");

			// This must run before the try block, because the catch stores the error through
			// StaticInitializationException, which locks on _lockObj.
			_lockObj = new object();

			try
			{
				// A failure while loading the cache configuration or initializing logging does not
				// make the type initializer throw. The exception is kept, and connect rethrows it
				// on every call.
				OrmCacheConfig ormCacheConfig = GetOrmCacheConfig();

				Cache.InitializeLog4Net(ormCacheConfig, false);
			}
			catch (Exception err)
			{ 
				StaticInitializationException = err;
			}
		}

		protected internal static OrmCacheConfig GetOrmCacheConfig()
		{
			// The cache configuration file sits in the program data folder returned by
			// SettingsFolders.
			string path = new SettingsFolders().GetRENRINOProgramDataFolder();
			string configFilename = Path.Combine(path, "ZalviRo.TabularData.OrmCache.config");

			// The section type is registered only when the file exists, but Open2 is called in
			// both cases.
			if (File.Exists(configFilename))
				CustomConfigSection<OrmCacheConfig>.SetType(configFilename, null);

			return CustomConfigSection<OrmCacheConfig>.Open2(configFilename);
		}

		public DdiX()
		{
			// The client process and thread ids stay 0 until setInfo supplies them.
			_clientProcessID = 0;
			_clientThreadID = 0;

			// Registration gives this instance the id that getInfo hands out for cancellation.
			_myID = AddThisInMap();
		}

		~DdiX()
		{
			// The finalizer passes false, so only the base dispose and the map removal run and the
			// ORM garbage collector is left alone.
			dispose(false);
		}

		protected override void abortIntegration()
		{
			// Runs before every firstData and connect, and from disconnect. The cancel flag is
			// cleared first so the next query does not start cancelled. Each object is disposed
			// and nulled, so repeated calls do nothing more.
			SetCancelFlag(false);

			_queryRunning = false;  

			if (_reader != null)
			{
				_reader.Dispose();
				_reader = null;
			}

			if (_executedSql != null)
			{
				_executedSql.Dispose();
				_executedSql = null;
			}

			DisposeParsedSql();
		}

		protected override void disconnect()
		{
			// Query state is released before the providers, because the executed SQL and the
			// reader were obtained from them.
			abortIntegration();

			DisposeORMGarbageCollector();
			DisposeProviders();
		}

		private void DisposeProviders()
		{
			// Nulling the tabular provider makes getConnected report false until the next connect.
			if (_dbConnectionProvider != null)
			{
				_dbConnectionProvider.Dispose();
				_dbConnectionProvider = null;
			}

			if (_tabularDataProvider != null)
			{
				_tabularDataProvider.Dispose();
				_tabularDataProvider = null;
			}
		}

		protected override int execDirect(string SQL)
		{
			// Only the cleanup command is accepted, and the optional second word is the minimum
			// age in days. For example "cleanup 7" splits into ["cleanup", "7"], giving 7, while
			// "Cleanup" alone gives 1.
			if (SQL == null)
				throw new ArgumentNullException("SQL");

			int ret = 0;

			// we do not accept any \t in SQL
			SQL = SQL.Trim();

			// The test is a case-insensitive prefix match after trimming, so leading and trailing
			// whitespace is ignored.
			if (SQL.StartsWith("Cleanup", StringComparison.InvariantCultureIgnoreCase))
			{
				int nbDayOldMin;

				// Int32.Parse throws FormatException if the second word is not a whole number.
				string[] parts = SQL.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length > 1)
					nbDayOldMin = Int32.Parse(parts[1]);
				else
					nbDayOldMin = 1;

				// Cleanup works only when the tabular provider is an ORM provider. The count
				// returned by the cache becomes the result.
				IOrmProvider ormProvider = _tabularDataProvider as IOrmProvider;
				if (ormProvider == null)
					throw new Exception("_tabularDataProvider is not an IOrmProvider");

				ret = ormProvider.Cache.Cleanup(nbDayOldMin);
			}
			else
				throw new ArgumentException("The following statement is supported: 'cleanup'." + System.Environment.NewLine + "Unrecognized command:" + SQL, "SQL");

			return ret;
		}

		protected override bool firstData(string SQL)
		{
			WindowsIdentity identity = WindowsIdentity.GetCurrent();

			// The previous query's state is cleared. A fresh list is created, which
			// Cache_OnDataExported fills while this query executes.
			abortIntegration();

			_exportedTables = new List<ITDCExportedTable>();

			using (TabularDataSqlProvider tabularDataSqlProvider = new TabularDataSqlProvider())
			{
				try
				{
					// The flag is set before parsing so that a cancel arriving during parse or
					// execute is accepted by setInfo instead of being refused.
					_queryRunning = true;

					// A cancel already pending on this thread aborts the query here. The catch
					// block then resets the flag.
					if (GetCancelFlag())
						throw new OperationCanceledException();

					IParsedSql parsedSql = tabularDataSqlProvider.Parse(SQL);
					// The parsed SQL is published through the locked property, so a cancel on
					// another thread can call Cancel on it while Execute is still running.
					ParsedSql = parsedSql;

					// Unlike connect, which passes connectIfNot false, this call opens the
					// database connection if needed.
					_dbConnectionProvider.EnsureConnected(connectIfNot: true, source: "DdiX.firstdata()");

					// Execution goes through the tabular provider, which may raise OnDataExported.
					// GetFinalSql then yields the SQL text that the DDI connection actually runs.
					_executedSql = parsedSql.Execute(_tabularDataProvider, _dbConnectionProvider);
					string finalSql = _executedSql.GetFinalSql(_dbConnectionProvider);

					DDIXLib.IDdi sqlServerDdiConnection = _dbConnectionProvider.GetDdiConnection();

					// A false result from the underlying connection is returned as is, and no
					// reader is created.
					if (!sqlServerDdiConnection.FirstData(finalSql))
						return false;

					// The reader wraps the DDI connection, so getData, nextData and getFieldCount
					// all read through it.
					_reader = new DdiDataReader2(sqlServerDdiConnection);

					updateCurrentSelectSchema();  // WARNING: cannot call Read() before this

					// The first row is read here. So when firstData returns true, row 1 is already
					// current for getData.
					bool read = _reader.Read();

					if (!read)
					{
						// ok, don't re-run this code...
						_queryRunning = false;
						DisposeParsedSql();
					}

					return read;
				}
				catch (Exception ex)
				{
					// On any error the cancel flag and running state are reset, the exception is
					// logged under FirstData, and the parsed SQL is released. The original
					// exception is then rethrown unchanged.
					SetCancelFlag(false);
					_queryRunning = false;
					LogException(ExceptionToLog.FirstData, ex);
					DisposeParsedSql();
					throw;
				}
				finally
				{
				}
			}
		}
		protected override short getFieldCount()
		{
			// During a query the count comes from the reader; otherwise the base class answers.
			if (_reader != null)
				return (short)_reader.FieldCount;
			else
				return base.getFieldCount();
		}

		protected override string getData(short Index)
		{
			try
			{
				// Column or table listings kept by the base class take priority over the query
				// reader.
				if (hasColumnsOrTableDataReader())
					return getColumnOrTableData(Index);

				// Index is 1-based, so Index 1 reads reader column 0. Null and DBNull become the
				// "\x0001" marker. Other values use invariant culture, so 1.5 becomes "1.5" in any
				// locale.
				object value = _reader[Index - 1];
				if (value == null || value == DBNull.Value)
					return "\x0001";

				return System.Convert.ToString(value, CultureInfo.InvariantCulture);
			}
			catch (Exception ex)
			{
				LogException(ExceptionToLog.GetData, ex);
				throw;
			}
		}

		protected override bool nextData()
		{
			using (new SetResetCultureInfo()) // because date NOT like e.g. 2015-11-25 will be parsed with current culture settings...
			{
				try
				{
					if (hasColumnsOrTableDataReader())
						return nextColumnOrTable();

					// At the end of the rows the parsed SQL is released, but the reader stays
					// until the next abortIntegration.
					bool read = _reader.Read();
					if (!read)
						DisposeParsedSql();

					return read;
				}
				catch (Exception ex)
				{
					SetCancelFlag(false);
					LogException(ExceptionToLog.NextData, ex);
					throw;
				}
			}
		}

		protected override void setQuietMode(bool bQuietMode)
		{
			_quietMode = bQuietMode;
		}

		protected override DataTable buildCurrentSelectSchema()
		{
			// This reads the reader's schema, so it is only valid once firstData has assigned
			// _reader.
			return _reader.GetSchemaTable();
		}

		protected override string[] splitPath(string path)
		{
			return _tabularDataProvider.EntitiesProvider.Split(path);
		}

		protected override DdiConnectionInfos getConnectionInfos()
		{
			// The level range comes from the entities provider. Every level uses '.' as its
			// separator and '"' as the identifier delimiter.
			DdiConnectionInfos ret = new DdiConnectionInfos();

			ret.DDIId = GetDdiID();

			ret.MinLevel = _tabularDataProvider.EntitiesProvider.MinLevel;
			ret.MaxLevel = _tabularDataProvider.EntitiesProvider.MaxLevel;

			// There is one separator per level, so MaxLevel 3 gives three '.' entries.
			ret.Separators = new char[ret.MaxLevel];
			for (int i = 0; i < ret.MaxLevel; i++)
				ret.Separators[i] = '.';

			// The double quote delimiter matches FilterTables, which strips '"' from names before
			// matching.
			ret.ParserRules.Delimiters = new char[] { '\"' };

			ret.ParserRules.Forms = new List<DdiSmallParserRules.OneForm>();
			ret.ParserRules.FormsLevel = new List<int>();

			DdiSmallParserRules.OneForm prevForm;

			// Each pass starts from the previous form, drops its trailing DONT_CARE, adds a POINT
			// after the first level, then adds ID and DONT_CARE. With MaxLevel 2 this yields level
			// 1 = ID, DONT_CARE and level 2 = ID, POINT, ID, DONT_CARE.
			DdiSmallParserRules.OneForm firstForm = new DdiSmallParserRules.OneForm();
			firstForm.Add(DdiSmallParserRules.SParserConst.SPARSER_TYPE_DONT_CARE);
			prevForm = firstForm;
			for (int i = 0; i < ret.MaxLevel; i++)
			{
				ret.ParserRules.FormsLevel.Add(i+1);

				DdiSmallParserRules.OneForm newForm = new DdiSmallParserRules.OneForm(prevForm);
				// we delete the last
				newForm.RemoveAt(newForm.Count - 1);
				if (i != 0) // except the first
				{
					// we add the path separator
					newForm.Add(DdiSmallParserRules.SParserConst.SPARSER_TYPE_POINT);
				}

				// we add any string between separator or start and separator or end
				newForm.Add(DdiSmallParserRules.SParserConst.SPARSER_TYPE_ID);
				newForm.Add(DdiSmallParserRules.SParserConst.SPARSER_TYPE_DONT_CARE);

				ret.ParserRules.Forms.Add(newForm);

				prevForm = newForm;
			}

			// Wildcard filtering is cleared for catalogs and columns, right-trimming is
			// advertised, and DateLikeNum is set on top of the default capabilities.
			ret.Capabilities.set_ops &= ~(CapabilitySource.Set_ops.wildcard_filter_get_catalog | CapabilitySource.Set_ops.wildcard_filter_get_column);
			ret.Capabilities.set_ops |= CapabilitySource.Set_ops.rTrim;
			ret.DateLikeNum = true;

			return ret;
		}

		protected override bool getConnected()
		{
			// "Connected" means only that a tabular provider exists. connect creates it and
			// DisposeProviders clears it.
			return _tabularDataProvider != null;
		}

		protected override DateTime? getDataAsDateTime(int index)
		{
			// The index is 1-based as in getData. A non-null value that is not a DateTime becomes
			// null through the as cast.
			object date = _reader[index - 1];

			if (date == null || date == DBNull.Value)
				return null;
			else
				return date as DateTime?;
		}

		/// <summary>
		/// Tables come from the provider (getTables below), not from a query.
		/// </summary>
		protected override string getTablesQuery(string path)
		{
			return null;
		}

		protected override DataTable getTables(string path)
		{
			// The computed level is only needed by callers of the two-argument overload.
			int level;
			return getTables(path, out level);
		}

		protected virtual DataTable getTables(string path, out int level)
		{
			//
			// have be be reconnected?
			//
			ReconnectIfNeeded();

			DataTable tDt = ZalviRo.Data.Ddi.Common.Helper.CreateDdiTablesDataTable();

			IEnumerable<IEntity> entities = _tabularDataProvider.EntitiesProvider.GetEntities(path);

			// The level selects the filter list used by FilterTables. It is one less than
			// getTableNameLevel for an empty path, or when the last part holds '?' or '*'. For
			// example "db.*" ends in "*" and drops one level.
			level = getTableNameLevel(path);
			if (string.IsNullOrWhiteSpace(path))
				level = level - 1;
			else
			{
				string[] parts = splitPath(path);
				// WARNING: see getTableNameLevel() we support mask on last part only!
				string part = parts[parts.Length - 1];
				if (part.Contains("?") || part.Contains("*"))
					level = level - 1;
			}

			// The entities are materialized once before filtering and row building.
			entities = FilterTables(level, entities.ToList());

			foreach (IEntity entity in entities)
			{
				string name = entity.Path;
				string description = entity.Comment;

				tDt.Rows.Add(new object[] { 
					name, 
					description
				});
			}

			return tDt;
		}

		protected virtual IEnumerable<IEntity> FilterTables(int level, IList<IEntity> entities)
		{
			string[] filters;
			// With no filter list for the level, all entities pass, unsorted. Subclasses fill
			// _mapLevelToFilterForGetTables. A level mapped to an empty array yields no tables.
			if (_mapLevelToFilterForGetTables.TryGetValue(level, out filters))
			{
				HashSet<string> selectedMap = new HashSet<string>();
				List<IEntity> selected = new List<IEntity>();
				// Masks apply in order, and names already picked by an earlier mask are skipped,
				// so each name is added once.
				for (int i = 0; i < filters.Length; i++)
				{
					string mask = filters[i].ToLower();
					// Matching is case-insensitive. Both mask and name are lower-cased, the name
					// loses its '"' delimiters, and '*' is the wildcard for Like.
					IEnumerable<IEntity> one = entities.Where(data => (data.Name.RemoveDelimiterIfNeeded('\"').ToLower().Like(mask, '*') && !selectedMap.Contains(data.Name)));

					selected.AddRange(one);
					foreach (IEntity entity in  one)
						selectedMap.Add(entity.Name);
				}
				// Filtered results are ordered by Name, quotes included.
				entities = selected.OrderBy(data => data.Name).ToList();
			}

			return entities;
		}

		protected override DataTable getColumns(string path)
		{
			//
			// have be be reconnected?
			//
			ReconnectIfNeeded();

			DataTable tDt = ZalviRo.Data.Ddi.Common.Helper.CreateDdiColumnsDataTable();

			// When the provider is not a caching provider, every kind of cache field is listed.
			ICachingProvider cachingProvider = _tabularDataProvider as ICachingProvider;

			foreach (IFieldInfo fieldInfo in _tabularDataProvider.FieldsProvider.GetFields(path))
			{
				// Each special field kind is hidden when the caching provider lacks the matching
				// feature flag, for example index fields without CachingFeatures.Indexes.
				if (fieldInfo is ICachingFieldInfo && cachingProvider != null && !cachingProvider.CachingFeatures.HasFlag(CachingFeatures.Data))
					continue;
				if (fieldInfo is IScopeFieldInfo   && cachingProvider != null && !cachingProvider.CachingFeatures.HasFlag(CachingFeatures.EnableDatabaseStorage))
					continue;
				if (fieldInfo is IIndexFieldInfo   && cachingProvider != null && !cachingProvider.CachingFeatures.HasFlag(CachingFeatures.Indexes))
					continue;
				if (fieldInfo is ISynonymFieldInfo && cachingProvider != null && !cachingProvider.CachingFeatures.HasFlag(CachingFeatures.Synonyms))
					continue;

				DDIXLib.DDI_DataTypes applicationType;
				// Date and time flags take priority. Other fields map from the .NET type to a SQL
				// type, then to SqlDbType, then to a DDI data type.
				if (fieldInfo.IsDate)
					applicationType = DDIXLib.DDI_DataTypes.TYP_DATE;
				else if (fieldInfo.IsTime)
					applicationType = DDIXLib.DDI_DataTypes.TYP_TIME;
				else
				{
					Type sqlType = SystemTypeToSqlType(fieldInfo.Type);
					SqlDbType sqlDbType = SqlTypeToSqlDbType(sqlType);
					applicationType = ZalviRo.Data.Ddi.Common.Helper.SqlDbType2DDIDataType(sqlDbType, true);
				}

				// cType and typeSQL hold the same DDI type value, once as a byte and once as an
				// int.
				byte cType = (byte)applicationType;

				string name = fieldInfo.Name;

				string typeName = fieldInfo.NativeTypeName; // Data type name
				int typeSQL = (int)applicationType; // Application type
				string descr = fieldInfo.NativeTypeName;
				// Length and Scale are converted through ChangeObjectType before the casts. The
				// comment is cut to 512 characters further down.
				int size = (int)ChangeObjectType(typeof(int), fieldInfo.Length);
				short scale = (short)ChangeObjectType(typeof(short), fieldInfo.Scale);

				// The value order must match the columns created by CreateDdiColumnsDataTable.
				tDt.Rows.Add(new object[]
				{ 
					cType, 
					size,
					scale, 
					name, 
					((fieldInfo.Comment ?? string.Empty)).SmartSubString(0, 512),
					typeName,
					typeSQL,
					descr
				});
			}

			return tDt;
		}

		protected override string getSourceFunctionsBaseFileName()
		{
			return "FctSYB"; 
		}

		protected override object getInfo(short Info, uint dwReserved)
		{
			switch (Info)
			{
				// The returned "id\tguid" string, for example "12\t" followed by a thread Guid, is
				// what a caller passes back to setInfo with the same constant to cancel this
				// query.
				case DDIXLib.Constants.SQLPARAM_ID_CANCELSQL:
					return string.Format(@"{0}", _myID.ToString() + "\t" + TabularDataThreadLocalData.GetCurrentThreadGuid().ToString());

				case DDIXLib.Constants.SQLPARAM_ID_GETSESSIONINFO:

					// There are five tab-separated fields: configuration name, user, password and
					// two empties. User and password are sent as the "\x0001" marker unless a
					// subclass overrides NeedRealConnectionToCancelQuery.
					bool needRealConnexion = NeedRealConnectionToCancelQuery();

					string sessionInfo = string.Format("{0}\t{1}\t{2}\t{3}\t{4}",
						_configurationName,
						needRealConnexion ? _currentUser : "\x0001",
						needRealConnexion ? _currentPassword.ToNonSecureString() : "\x0001",
						string.Empty,
						string.Empty
						);
					return sessionInfo;

				case DDIXLib.Constants.SQLPARAM_ID_EXPORTEDTABLES:
					// This holds the tables exported during the last firstData. It is null before
					// any query.
					return _exportedTables != null ? _exportedTables.ToArray() : null;
			}
			return base.getInfo(Info, dwReserved);
		}

		protected virtual bool NeedRealConnectionToCancelQuery()
		{
			return false;
		}

		protected override void setInfo(short Info, object data)
		{
			switch (Info)
			{
				case DDIXLib.Constants.SQLPARAM_ID_CANCELSQL:
					{
						// The string is the one produced by getInfo. An id no longer in the map
						// makes the indexer throw KeyNotFoundException, and a collected target
						// leaves ddix null so nothing happens.
						string str = (string)data;
						string[] values = str.Split(new char[] { '\t' });
						long ddiXID = Int64.Parse(values[0]);
						string sThreadGuid = values[1];
						Guid threadGuid = new Guid(sThreadGuid);

						DdiX<TConfig> ddix;
						var mapLockObj = _mapId2DdiX;
						// This is the same lock object used by AddThisInMap and RemoveThisFromMap.
						lock (mapLockObj)
						{
							if (!_mapId2DdiX[ddiXID].TryGetTarget(out ddix))
								ddix = null;
						}

						if (ddix != null)
						{
							// A cancel is refused when the target is idle. The flag is set before
							// Cancel is called, so the running thread can see it.
							if (!ddix._queryRunning)
								throw new Exception("No query is running, cannot cancel it.");

							// The flag is set on the target instance's thread data using the Guid
							// from the cancel string.
							ddix.SetCancelFlag(true, threadGuid);

							IParsedSql parsedSql = ddix.ParsedSql;
							if (parsedSql == null)
								throw new Exception("The SQL has not yet been parsed.");

							parsedSql.Cancel();
						}
					}
					break;
				case DDIXLib.Constants.SQLPARAM_ID_GETSESSIONINFO:
					break;

				case DDIXLib.Constants.SQLPARAM_ID_SECUREUSERID:
					this.SecureUserID = (string)data;
					if(OnSecureUserIDChanged != null)
						OnSecureUserIDChanged(this, new SecureUserIDChangedEventArgs() {SecureUserID =  SecureUserID});
					break;

				case DDIXLib.Constants.SQLPARAM_ID_EXTERNALLYIDENTIFIEDUSER:
					string externallyAuthenticatedUserString = (string)data;
					// An empty string resets the protocol to unknown and clears the user, and
					// listeners get an empty string.
					if (string.IsNullOrEmpty(externallyAuthenticatedUserString))
					{
						this.AuthenticationProtocol = protocol.unknown;
						this.ExternallyIdentifiedUser = string.Empty;
						if (OnExternallyAuthenticatedUserStringChanged != null)
							OnExternallyAuthenticatedUserStringChanged(this, new ExternallyAuthenticatedUserStringChangedEventArgs() { ExternallyIdentifiedUserString = string.Empty });
					}
					else
					{
						protocol protocol = default(protocol);
						string externallyIdentifiedUser = null;
						// CrackParameter splits the string into protocol and user. Both an
						// unparsable string and an unknown protocol throw.
						if (ZalviRo.Data.Ddi.NTAuth.CrackParameter(externallyAuthenticatedUserString, out protocol, out externallyIdentifiedUser))
						{
							if (protocol == protocol.unknown)
								throw new Exception("Unknown protocol during setInfo(20600).");

							this.AuthenticationProtocol = protocol;
							this.ExternallyIdentifiedUser = externallyIdentifiedUser;

							if (OnExternallyAuthenticatedUserStringChanged != null)
								OnExternallyAuthenticatedUserStringChanged(this, new ExternallyAuthenticatedUserStringChangedEventArgs() { ExternallyIdentifiedUserString = externallyAuthenticatedUserString});
						}
						else
							throw new Exception("Unrecognized string during setInfo(20600).");
					}
					break;

				case DDIXLib.Constants.SQLPARAM_ID_SECUREPASSWORD:
					string securePassword = (string)data;
					// A null password is stored as an empty SecureString, so SecurePassword is
					// never null after this case.
					if (securePassword != null)
						this.SecurePassword = securePassword.ToSecureString(true);
					else
						this.SecurePassword = string.Empty.ToSecureString(true);
					if (OnSecurePasswordChanged != null)
						OnSecurePasswordChanged(this, new SecurePasswordChangedEventArgs() { SecurePassword = SecurePassword});
					break;

				case DDIXLib.Constants.SQLPARAM_ID_CLIENT_PROCESS_ID:
					// Unboxing requires a boxed uint exactly; any other numeric type throws
					// InvalidCastException.
					_clientProcessID = (UInt32)data;
					break;

				case DDIXLib.Constants.SQLPARAM_ID_CLIENT_THREAD_ID:
					_clientThreadID = (UInt32)data;
					break;

				default:
					// Every other setting goes to the base class.
					base.setInfo(Info, data);
					break;
			}
		}

		protected virtual TConfig GetConfiguration(string configurationName)
		{
			// The configuration is created once. Later calls ignore configurationName. Until this
			// runs, _config is null and LogException writes only to debug output.
			if (_config == null)
			{
				_config = new TConfig();
				_config.SetConfigurationName(configurationName);
			}

			return _config;
		}

		protected virtual ICredentialsProvider GetCredentialsProvider(string user, SecureString password)
		{
			// Subclasses override this to supply credentials some other way.
			return new CredentialsProvider(new Credentials(user, password));
		}

		protected override void connect(string ConfigurationName, string User, SecureString Password)
		{
			try
			{
				// Every connect fails while a static initialization error is stored.
				if (StaticInitializationException != null)
					throw StaticInitializationException;

				_configurationName = ConfigurationName;

				// The configuration is fetched before the old state is torn down, so a failure
				// here leaves the previous providers in place.
				ZalviRo.TabularData.Config.IConfiguration tabularDataProviderConfiguration = GetTabularDataProviderConfiguration(ConfigurationName);
				abortIntegration();
				DisposeProviders();
				// The connection provider receives this object as its
				// ISqlServerConnectionProviderConnectionInfo source.
				_dbConnectionProvider = new DbConnectionProvider(this);
				// The "\x0001" marker user skips EnsureConnected.
				if (User != "\x0001")
					_dbConnectionProvider.EnsureConnected(connectIfNot: false, source: "DdiX.Connect()");

				ICredentialsProvider credentialsProvider = GetCredentialsProvider(User, Password);

				IProviderProvider providerProvider = GetProviderProvider();
				_tabularDataProvider = providerProvider.GetProvider(
					tabularDataProviderConfiguration, 
					credentialsProvider, 
					true
					);

				// The user and password are kept for the session info returned by getInfo.
				_currentUser = User;
				_currentPassword = Password;

				if (User == "\x0001")
				{
					// we are in "fake" connection: it means the connection is still related to previous configuration name
					// and, we will not force re-read the configuration now!
					return;
				}

				// The listing result is discarded. Any error from the provider surfaces here and
				// is logged as a connect failure.
				getTables(string.Empty);

				// The old collector is disposed before a new one may be created, so repeated
				// connects do not leave extra collectors alive.
				DisposeORMGarbageCollector();
				if (_config.CachingFeatures.HasFlag(CachingFeatures.EnableDatabaseStorage)) //init Garbage for the cache
				{
					IOrmProvider ormCachingProvider = _tabularDataProvider as IOrmProvider;
					if (ormCachingProvider != null)
					{
						_ormCacheGarbageCollector = new GarbageCollector(ormCachingProvider.Cache.Config);
						ormCachingProvider.Cache.OnDataExported += Cache_OnDataExported;
					}
				}
			}
			catch (Exception ex)
			{
				LogException(ExceptionToLog.Connect, ex);
				throw;
			}
		}

		private void Cache_OnDataExported(object sender, DataExportedEventArgs e)
		{
			// Exports are recorded only after a firstData has created the list.
			if (_exportedTables != null)
				_exportedTables.Add(TDCExportedTable.FromDataExportedEventArgs(e));
		}

		private void ReconnectIfNeeded()
		{
		}

		protected override object editConfiguration(string configurationName, IntPtr hwnd, object extra)
		{
			// The editor is a COM object created from the subclass's ProgID. A missing
			// registration throws COMException, and the method returns null.
			string progId = GetConfigProgID();
			Type progIdType = Type.GetTypeFromProgID(progId);
			if (null == progIdType)
				throw new COMException("Progid not found: " + progId);

			object ddiConfiguration = Activator.CreateInstance(progIdType);

			var configurationEditor = (IDdiConfiguration)ddiConfiguration;
			configurationEditor.EditConfiguration(configurationName, hwnd, extra);
			
			return null;
		}

		private long AddThisInMap()
		{
			var mapLockObj = _mapId2DdiX;
			lock (mapLockObj)
			{
				// Ids start at 1 because _nextID starts at 0.
				long id = Interlocked.Increment(ref _nextID);
				// The weak reference lets instances be collected even though the static map points
				// to them.
				_mapId2DdiX[id] = new WeakReference<DdiX<TConfig>>(this);

				return id;
			}
		}

		private void RemoveThisFromMap()
		{
			var mapLockObj = _mapId2DdiX;
			lock (mapLockObj)
			{
				// Removing an id that is already gone does nothing.
				_mapId2DdiX.Remove(_myID);
			}
		}

		private void DisposeORMGarbageCollector()
		{
			if (_ormCacheGarbageCollector != null)
			{
				_ormCacheGarbageCollector.Dispose();
				_ormCacheGarbageCollector = null;
			}
		}

		private void DisposeParsedSql()
		{
			// The value is read once into a local, so the null check and Dispose use the same
			// object even if another thread assigns the property.
			IParsedSql parsedSql = this.ParsedSql;
			if (parsedSql != null)
			{
				parsedSql.Dispose();
				this.ParsedSql = null;
			}
		}

		private void LogException(ExceptionToLog exceptionToLog, Exception ex, string extraMsg = null)
		{
			// Without a configuration, only the debug output is written.
			if (_config == null)
			{
				Kernel.OutputDebugString("NULL == _config");
				Kernel.OutputDebugString(ExceptionBase.GetMessage(true, ex, 15, true));
				return;
			}
			// The log block appended to TD.log holds a 77-dash separator, the configuration name,
			// the identities, the process path, a millisecond timestamp, the tag, the message and
			// the stack trace. Failures while writing are swallowed, so logging never replaces the
			// exception that callers rethrow.
			try
			{
				string path = new SettingsFolders().GetRENRINOProgramDataFolder();
				string filename = Path.Combine(path, @"TabularDataLog\TD.log");

				SimpleLogFileWriter logger = new SimpleLogFileWriter(filename);

				logger.WriteLine(new string('-', 77));
				logger.Write(_config.ConfigurationName + " (user: ");
				if (SecureUserID == null)
					logger.Write("<null>");
				else
					logger.Write("[" + SecureUserID + "]");
				logger.Write(", ExternallyIdentifiedUser: ");
				if (ExternallyIdentifiedUser == null)
					logger.Write("<null>");
				else
					logger.Write("[" + ExternallyIdentifiedUser + "]");
				logger.WriteLine(", Windows User: [" +  (System.Environment.UserDomainName ?? "<null>") + @"\" + (System.Environment.UserName ?? "<null>") + "])");
				logger.WriteLine(ZalviRo.Core.Diagnostics.Process.GetCurrentProcessExecutableFilePath());

				logger.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));

				string title = "[" + exceptionToLog.ToString() + "]";
				if (extraMsg != null)
					title = title + "; " + extraMsg;
				logger.WriteLine(title);
				logger.WriteLine(string.Empty);

				string message = ExceptionBase.GetMessage(true, ex, 10, true);
				logger.WriteLine(message);
				logger.WriteLine(string.Empty);

				string stackTrace = ex.StackTrace;
				if (string.IsNullOrEmpty(stackTrace))
					logger.WriteLine("no stack trace...");
				else
					logger.WriteLine(stackTrace);
				logger.WriteLine(string.Empty);
			}
			catch (Exception)
			{
			}
		}

		public override void Dispose()
		{
			dispose(true);
		}

		private bool _disposed = false;
		private void dispose(bool disposing)
		{
			// The base dispose runs on both paths. The _disposed guard covers only the collector.
			base.Dispose();

			if (disposing)
			{
				if (!this._disposed)
				{
					this._disposed = true;

					DisposeORMGarbageCollector();
				}
			}

			try
			{
				// Map removal runs on every call, and errors from it are ignored.
				RemoveThisFromMap();
			}
			catch (Exception)
			{
			}
		}


		private DdiLoginInformation _ddiLoginInformation;
		private DdiLoginInformation DdiLoginInformation
		{
			get
			{
				// Login information is fetched once per instance from the configured name and
				// reused after any later connect.
				if(_ddiLoginInformation == null)
					_ddiLoginInformation = ZalviRo.TabularData.Ddi.IDdi.Cpp.Helper.GetDdiLoginInformation(GetSqlServerDdiConfigurationName());

				return _ddiLoginInformation;
			}
		}

		public virtual string GetSqlServerDdiConfigurationName()
		{
			// _config must already exist, which requires GetConfiguration to have been called.
			return _config.SqlServerDdiConfigurationName;
		}

		/// <summary>
		/// User for SqlServer server
		/// </summary>
		/// <returns></returns>
		public virtual string GetSqlServerUser()
		{
			return this.DdiLoginInformation.UserId;
		}

		/// <summary>
		/// Password for SqlServer server
		/// </summary>
		/// <returns></returns>
		public virtual SecureString GetSqlServerPassword()
		{
			return this.DdiLoginInformation.Password;
		}

		public virtual string GetStagingDatabase()
		{
			return _config.StagingDatabase;
		}
} // DdiX
}
