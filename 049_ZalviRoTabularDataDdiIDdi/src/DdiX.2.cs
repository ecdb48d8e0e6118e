/*
 * Exposes a tabular data provider through a DDI driver interface. connect builds a
 * DbConnectionProvider, obtains the tabular data provider from a provider factory and optionally
 * starts an ORM cache garbage collector. Metadata calls (getTables, getColumns,
 * getConnectionInfos) then query that provider, while nextData and getData walk the current
 * reader. Numeric info codes in getInfo and setInfo carry credentials, client process and thread
 * IDs, and cross-instance query cancellation. Cancellation goes through a static map from instance
 * ID to weak reference. Teardown is layered: abortIntegration releases the reader, executed SQL
 * and parsed SQL, and disconnect also drops the garbage collector and both providers.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using ZalviRo.Configuration.Common;
using ZalviRo.Core.Configuration;
using ZalviRo.Core.Strings;
using ZalviRo.Core.Win32;
using ZalviRo.Data;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.Data.Ddi.IDdi;
using ZalviRo.ggotools.AssemblyResolver;
using ZalviRo.ggotools.Globalization;
using ZalviRo.ggotools.Misc;
using ZalviRo.TabularData.Caching.Metadata;
using ZalviRo.TabularData.Caching.Provider;
using ZalviRo.TabularData.Caching.Provider.Orm;
using ZalviRo.TabularData.Config;
using ZalviRo.TabularData.Credentials;
using ZalviRo.TabularData.Ddi.IDdi.Cpp;
using ZalviRo.TabularData.Metadata;
using ZalviRo.TabularData.OrmCache;
using ZalviRo.TabularData.OrmCache.Config;
using ZalviRo.TabularData.Provider;
using ZalviRo.TabularData.Sql;
using NTAuth = ZalviRo.Data.Ddi.NTAuth;

namespace ZalviRo.TabularData.Ddi.IDdi
{
    /// <summary>
    /// DdiX
    /// </summary>
    public abstract partial class DdiX<TConfig> : DdiXImplHelper, ISqlServerConnectionProviderConnectionInfo
        where TConfig : Config, new()
    {
        /// <summary>
        /// OnSecureUserIDChanged
        /// </summary>
        public event SecureUserIDChangedHandler OnSecureUserIDChanged;
        /// <summary>
        /// OnSecurePasswordChanged
        /// </summary>
        public event SecurePasswordChangedHandler OnSecurePasswordChanged;
        /// <summary>
        /// OnExternallyAuthenticatedUserStringChanged
        /// </summary>
        public event ExternallyAuthenticatedUserStringChangedHandler OnExternallyAuthenticatedUserStringChanged;

        /// <summary>
        /// Reads and writes of the backing field are serialized on this instance, because
        /// setInfo(45) on another instance reads this value to cancel it while DisposeParsedSql
        /// here may be clearing it.
        /// </summary>
        private IParsedSql ParsedSql
        {
            get
            {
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

        /// <summary>
        /// SecureUserID
        /// </summary>
        protected string SecureUserID { get; private set; }

        /// <summary>
        /// SecurePassword
        /// </summary>
        protected SecureString SecurePassword { get; private set; }

        /// <summary>
        /// AuthenticationProtocol
        /// </summary>
        protected NTAuth.protocol AuthenticationProtocol { get; private set; }

        /// <summary>
        /// ExternallyIdentifiedUser
        /// </summary>
        protected string ExternallyIdentifiedUser { get; private set; }

        /// <summary>
        /// Holds any failure from the static constructor so that connect can rethrow it later,
        /// rather than letting the type fail to load; access is guarded by _lockObj.
        /// </summary>
        private static Exception StaticInitializationException
        {
            get
            {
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

        /// <summary>
        /// GetOrmCacheConfig
        /// </summary>
        protected internal static OrmCacheConfig GetOrmCacheConfig()
        {
            // The config path is the program data folder plus a fixed file name, for example
            // <folder>\ZalviRo.TabularData.OrmCache.config.
            string sRENRINOProgramDataFolder = (new SettingsFolders()).GetRENRINOProgramDataFolder();
            string sConfigFile = Path.Combine(sRENRINOProgramDataFolder, "ZalviRo.TabularData.OrmCache.config");

            // SetType is called only when the file exists, but Open is called on the same path in
            // either case.
            if (File.Exists(sConfigFile))
            {
                CustomConfigSection<OrmCacheConfig>.SetType(sConfigFile, null);
            }

            OrmCacheConfig cfg = CustomConfigSection<OrmCacheConfig>.Open(sConfigFile, false, false);
            return cfg;
        }

        /// <summary>
        /// Weak references let the map find a live instance by ID without keeping it alive; entries
        /// are removed in dispose.
        /// </summary>
        private static readonly IDictionary<long, WeakReference<DdiX<TConfig>>> _mapId2DdiX = new Dictionary<long, WeakReference<DdiX<TConfig>>>();
        /// <summary>
        /// Pre-incremented under the map lock in AddThisInMap, so the first instance gets ID 1 and
        /// IDs are never reused.
        /// </summary>
        private static long _nextID = 0;

        /// <summary>
        /// Handle "Assembly load events"
        /// </summary>
        private static SimpleCurrentDomainAssemblyResolver assemblyResolver = new SimpleCurrentDomainAssemblyResolver(Path.GetDirectoryName(Assembly.GetAssembly(typeof(DbConnectionProvider)).Location),
                                                                                                                      "zalviro.*.dll",
                                                                                                                      "zalviro.");

        /// <summary>
        /// Cctor
        /// </summary>
        static DdiX()
        {
            // Must be assigned before the try block, since the catch stores the exception through
            // a setter that locks _lockObj.
            _lockObj = new object();

            try
            {
                // A failure here is recorded instead of thrown; connect rethrows it on every
                // attempt, so no connection can succeed after a failed static initialization.
                OrmCacheConfig cfg = GetOrmCacheConfig();
                Cache.InitializeLog4Net(cfg, false);

            }
            catch (Exception ex)
            {
                DdiX<TConfig>.StaticInitializationException = ex;
            }
        }


        /// <summary>
        /// Cons
        /// </summary>
        public DdiX()
        {
            // Masks per table-name level, read by FilterTables; an empty map means getTables
            // returns every entity unfiltered.
            _mapLevelToFilterForGetTables = new Dictionary<int, string[]>();

            _clientProcessID = 0;
            _clientThreadID = 0;

            // This ID is what getInfo(45) reports and what setInfo(45) on another instance looks
            // up to cancel this instance's query.
            _myID = AddThisInMap();
        }


        /// <summary>
        /// Runs dispose(false), which skips the ORM garbage collector but still removes this
        /// instance's map entry.
        /// </summary>
        ~DdiX()
        {
            dispose(false);
        }


        /// <summary>
        /// AbortIntegration
        /// </summary>
        protected override void abortIntegration()
        {

            // Reader, executed SQL and parsed SQL are released in that order, and each field is
            // nulled, so repeated calls are harmless.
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


        /// <summary>
        /// Disconnect
        /// </summary>
        protected override void disconnect()
        {
            // Query state is released first, then the ORM garbage collector, and last the
            // providers that the collector and reader were built on.
            abortIntegration();

            DisposeORMGarbageCollector();
            DisposeProviders();
        }

        private void DisposeProviders()
        {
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


        /// <summary>
        /// ExecDirect
        /// </summary>
        protected override int execDirect(string SQL)
        {
            // Only the cleanup command is accepted. "Cleanup 5" splits into ["Cleanup","5"] and
            // requests 5 GB, while a bare "cleanup" defaults to 1. Extra tokens are ignored, and a
            // non-integer second token makes int.Parse throw.
            if (SQL == null)
                throw new ArgumentNullException("SQL");

            int res = 0;
            SQL = SQL.Trim();
            if (SQL.StartsWith("Cleanup", StringComparison.InvariantCultureIgnoreCase))
            {
                int targetSizeInGigaBytes;
                string[] tokens = SQL.Split(new char[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                if (tokens.Length > 1)
                {
                    targetSizeInGigaBytes = int.Parse(tokens[1]);
                }
                else
                {
                    targetSizeInGigaBytes = 1;
                }
                // Cleanup is possible only with an ORM-backed provider; any other provider type
                // throws here.
                var ormProvider = (_tabularDataProvider as IOrmProvider);
                if (ormProvider == null)
                {
                    throw new Exception("_tabularDataProvider is not an IOrmProvider");
                }
                // The returned count is whatever the ORM cache's Cleanup reports, passed straight
                // back to the caller.
                res = ormProvider.Cache.Cleanup(targetSizeInGigaBytes);
            }
            else
            {
                throw new ArgumentException("The following statement is supported: 'cleanup'." + Environment.NewLine +
                                            "Unrecognized command:" + SQL,
                                            "SQL");
            }
            return res;
        }


        /// <summary>
        /// GetFieldCount
        /// </summary>
        protected override short getFieldCount()
        {
            // When there is no reader, for example before a select or after abortIntegration, the
            // count comes from the base class.
            if (_reader != null)
                return (short)_reader.FieldCount;
            else
                return base.getFieldCount();
        }


        /// <summary>
        /// GetData
        /// </summary>
        protected override string getData(short Index)
        {
            try
            {
                // Column and table listings take priority over the query reader.
                if (hasColumnsOrTableDataReader())
                {
                    return getColumnOrTableData(Index);
                }

                // Index is 1-based as the DDI caller sends it, while the reader is 0-based, so
                // Index 1 reads _reader[0].
                object data = _reader[Index - 1];
                if (data == null || DBNull.Value == data)
                {
                    // Both null and DBNull become the single character \x01, so the caller can
                    // tell a missing value from an empty string.
                    return "\x01";
                }
                else
                {
                    // The invariant culture keeps numbers and dates independent of the host
                    // locale; for example 1.5 is always "1.5".
                    return Convert.ToString(data, CultureInfo.InvariantCulture);
                }
            }
            catch (Exception ex)
            {
                // The exception is logged to the TD log and rethrown unchanged.
                LogException(ExceptionToLog.GetData, ex);
                throw;
            }
        }


        /// <summary>
        /// NextData
        /// </summary>
        protected override bool nextData()
        {
            // The read runs inside a SetResetCultureInfo scope, which is disposed on every exit
            // path, including exceptions.
            using (var setResetCultureInfo = new SetResetCultureInfo())
            {
                try
                {
                    if (hasColumnsOrTableDataReader())
                    {
                        return nextColumnOrTable();
                    }

                    // Reading past the last row returns false and disposes the parsed SQL, so a
                    // later cancel request through setInfo(45) finds nothing to cancel.
                    bool res = _reader.Read();

                    if (res == false)
                    {
                        DisposeParsedSql();
                    }
                    return res;
                }
                catch (Exception ex)
                {
                    LogException(ExceptionToLog.NextData, ex);
                    throw;
                }
            }
        }


        /// <summary>
        /// SetQuietMode
        /// </summary>
        protected override void setQuietMode(bool bQuietMode)
        {
            _quietMode = bQuietMode;
        }


        /// <summary>
        /// BuildCurrentSelectSchema
        /// </summary>
        protected override DataTable buildCurrentSelectSchema()
        {
            // This needs an active reader; it describes the columns of the select that is
            // currently open.
            var res = _reader.GetSchemaTable();
            return res;
        }


        /// <summary>
        /// SplitPath
        /// </summary>
        protected override string[] splitPath(string path)
        {
            // Path splitting is delegated to the provider's entities provider, the same splitter
            // getTables uses to inspect the last token.
            var res = _tabularDataProvider.EntitiesProvider.Split(path);
            return res;
        }


        /// <summary>
        /// GetConnectionInfos
        /// </summary>
        protected override DdiConnectionInfos getConnectionInfos()
        {
            // Every level boundary uses '.' as its separator, one per level up to MaxLevel; with
            // MaxLevel 3, Separators is ['.','.','.'].
            DdiConnectionInfos res = new DdiConnectionInfos();
            res.DDIId = GetDdiID();
            res.MinLevel = _tabularDataProvider.EntitiesProvider.MinLevel;
            res.MaxLevel = _tabularDataProvider.EntitiesProvider.MaxLevel;
            res.Separators = new char[res.MaxLevel];
            for (int i = 0; i < res.MaxLevel; i++)
            {
                res.Separators[i] = '.';
            }
            // Identifiers may be wrapped in double quotes, which FilterTables strips before
            // matching.
            res.ParserRules.Delimiters = new char[] { '\"' };
            res.ParserRules.Forms = new List<DdiSmallParserRules.OneForm>();
            res.ParserRules.FormsLevel = new List<int>();
            var last = new DdiSmallParserRules.OneForm
            {
                (DdiSmallParserRules.SParserConst)(-1), // End Of Statement
            };
            // Level i+1 has FormsLevel entry i+1. Its form is built from the previous one: the
            // trailing end marker is removed, IdDot is appended for every level after the first,
            // then Id, then a new end marker.
            for (int i = 0; i < res.MaxLevel; i++)
            {
                res.ParserRules.FormsLevel.Add(i + 1);
                var form = new DdiSmallParserRules.OneForm(last);
                form.RemoveAt(form.Count - 1); // Remove End Of Statement
                if (i != 0)
                {
                    form.Add(DdiSmallParserRules.SParserConst.IdDot);
                }
                form.Add(DdiSmallParserRules.SParserConst.Id);
                form.Add((DdiSmallParserRules.SParserConst)(-1)); // End Of Statement
                res.ParserRules.Forms.Add(form);

                last = form;
            }

            // The bits covered by the mask are cleared first and INTERSECT is set afterwards, so
            // INTERSECT ends up enabled even if it falls inside the cleared range.
            res.Capabilities.set_ops &= ~(CapabilitySource.Set_ops)0x7FF000;
            res.Capabilities.set_ops |= CapabilitySource.Set_ops.INTERSECT;

            res.DateLikeNum = true;

            return res;
        }


        /// <summary>
        /// GetConnected
        /// </summary>
        protected override bool getConnected()
        {
            // Being connected means only that a tabular data provider exists; disconnect and
            // DisposeProviders set it back to null.
            return null != _tabularDataProvider;
        }


        /// <summary>
        /// GetDataAsDateTime
        /// </summary>
        protected override DateTime? getDataAsDateTime(int index)
        {
            // Index is 1-based here as well; null, DBNull and any value that is not a DateTime all
            // yield null through the as cast.
            object data = _reader[index - 1];
            if (data == null || (DBNull.Value == data))
            {
                return null;
            }
            return (data as DateTime?);
        }


        /// <summary>
        /// GetTables
        /// </summary>
        protected override DataTable getTables(string path)
        {
            // The computed level is discarded; only the table rows are returned.
            int level;
            return getTables(path, out level);
        }

        /// <summary>
        /// Builds the DDI tables result for a path and reports the level used to choose filter
        /// masks.
        /// </summary>
        protected virtual DataTable getTables(string path, out int level)
        {
            //Resharper: Do not comment this out
            ReconnectIfNeeded();

            DataTable ddiTablesDataTable = ZalviRo.Data.Ddi.Common.Helper.CreateDdiTablesDataTable();
            var tables = _tabularDataProvider.EntitiesProvider.GetEntities(path);
            level = getTableNameLevel(path);
            // For an empty path, the level from getTableNameLevel is lowered by one.
            if (string.IsNullOrWhiteSpace(path))
            {
                level = level - 1; // when parsing a path, "" has a level of 1. Instead, I need it to be 0.
            }
            else
            {
                string[] tokens = splitPath(path);
                string lastToken = tokens[tokens.Length - 1];
                // A wildcard in the last token means the path names a pattern rather than a
                // container, so the level drops by one; for example, a level of 2 for "a.b*"
                // becomes 1.
                if (lastToken.Contains("?") || lastToken.Contains("*"))
                {
                    level = level - 1;
                }
            }
            // The entities are materialized first, because FilterTables may scan them once per
            // mask.
            tables = FilterTables(level, tables.ToList());
            foreach (var entity in tables)
            {
                // Each row holds the entity path and its comment, in that column order.
                ddiTablesDataTable.Rows.Add(entity.Path, entity.Comment);
            }
            return ddiTablesDataTable;
        }


        /// <summary>
        /// With no masks registered for the level, the list is returned unchanged and in its
        /// original order.
        /// </summary>
        protected virtual IEnumerable<IEntity> FilterTables(int level, IList<IEntity> entities)
        {
            string[] masks;
            if (_mapLevelToFilterForGetTables.TryGetValue(level, out masks))
            {
                var selectedMap = new HashSet<string>();
                var selected = new List<IEntity>();
                for (int i = 0; i < masks.Length; i++)
                {
                    // Matching ignores case: the masks and the quote-stripped names are both
                    // lowercased, and * and ? serve as wildcards.
                    string mask = masks[i].ToLower();
                    var matches = entities.Where(data => (ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(data.Name, '"').ToLower().Like(mask, '*', '?'))
                                                        && (!selectedMap.Contains(data.Name)));
                    selected.AddRange(matches);
                    // Names already selected are remembered, so an entity matching several masks
                    // is added only once. For masks "a*" and "*b" and names ab, ac, xb, the first
                    // mask picks ab and ac, the second picks only xb, and the result is sorted as
                    // ab, ac, xb.
                    foreach (var j in matches)
                    {
                        selectedMap.Add(j.Name);
                    }
                }
                entities = selected.OrderBy(data => data.Name).ToList();
            }
            return entities;
        }

        /// <summary>
        /// GetColumns
        /// </summary>
        /// <param name="path">table path</param>
        /// <returns>column metainfo of the table</returns>
        protected override DataTable getColumns(string path)
        {
            //Resharper: Do not comment this out
            ReconnectIfNeeded();

            DataTable res = ZalviRo.Data.Ddi.Common.Helper.CreateDdiColumnsDataTable();
            // When the provider is not an ICachingProvider, no columns are skipped.
            var cachingProvider = _tabularDataProvider as ICachingProvider;

            foreach (var colMetaInfo in _tabularDataProvider.FieldsProvider.GetFields(path))
            {
                // Each special field-info kind is listed only when the caching provider has the
                // matching feature flag: caching fields need Uncacheable, scope fields need
                // Level1CachingWithSql, index fields need DbProviderManagedCaching, and synonym
                // fields need NativeLevel1Caching.
                if ((colMetaInfo is ICachingFieldInfo) && cachingProvider != null && !cachingProvider.CachingFeatures.HasFlag(CachingFeatures.Uncacheable))
                {
                    continue;
                }
                if ((colMetaInfo is IScopeFieldInfo) && cachingProvider != null && !cachingProvider.CachingFeatures.HasFlag(CachingFeatures.Level1CachingWithSql))
                {
                    continue;
                }
                if ((colMetaInfo is IIndexFieldInfo) && cachingProvider != null && !cachingProvider.CachingFeatures.HasFlag(CachingFeatures.DbProviderManagedCaching))
                {
                    continue;
                }
                if ((colMetaInfo is ISynonymFieldInfo) && cachingProvider != null && !cachingProvider.CachingFeatures.HasFlag(CachingFeatures.NativeLevel1Caching))
                {
                    continue;
                }
                DDIXLib.DDI_DataTypes ddiDataType;
                // IsDate is tested before IsTime, so a field flagged as both is reported as
                // DdiDateTime.
                if (colMetaInfo.IsDate)
                {
                    ddiDataType = DDIXLib.DDI_DataTypes.DdiDateTime;
                }
                else if (colMetaInfo.IsTime)
                {
                    ddiDataType = DDIXLib.DDI_DataTypes.DdiTime;
                }
                else
                {
                    // Other types are mapped in three steps: .NET type to SQL type, SQL type to
                    // SqlDbType, then SqlDbType to the DDI type.
                    var sqlType = Converter.SystemTypeToSqlType(colMetaInfo.Type);
                    var sqlDbType = Converter.SqlTypeToSqlDbType(sqlType);
                    ddiDataType = ZalviRo.Data.Ddi.Common.Helper.SqlDbType2DDIDataType(sqlDbType, true);
                }

                byte DDI_DataType = (byte)ddiDataType;
                string typeName = colMetaInfo.NativeTypeName;
                // Length and scale are converted from whatever object type the provider reports
                // before they are cast to int and short.
                int length = (int)Converter.ChangeObjectType(typeof(int), colMetaInfo.Length);
                short scale = (short)Converter.ChangeObjectType(typeof(short), colMetaInfo.Scale);
                // The value order must match the column order of the table from
                // CreateDdiColumnsDataTable. The description is cut to at most 512 characters by
                // SmartSubString, and a null comment becomes empty.
                res.Rows.Add(
                    DDI_DataType,                           // DDI_DataType
                    length,                                 // length
                    scale,                                  // scale
                    colMetaInfo.Name,                       // Name
                    (colMetaInfo.Comment ?? string.Empty).SmartSubString(0, 512), // Description
                    typeName,                               // TypeName
                    (int)ddiDataType,                       // TypeNum
                    typeName);                              // NativeTypeName
            }
            return res;
        }


        /// <summary>
        /// getSourceFunctionsBaseFileName  Source functions file base name.
        /// </summary>
        /// <remarks>Partial override</remarks>
        protected override string getSourceFunctionsBaseFileName()
        {
            return "FctSYB";
        }


        /// <summary>
        /// GetInfo
        /// </summary>
        protected override object getInfo(short Info, uint dwReserved)
        {
            switch (Info)
            {
                // Returns this instance's map ID in decimal, for example "7", which a caller can
                // later pass to setInfo(45) on another instance.
                case 45:
                    return string.Format("{0}", _myID);
                case 46:
                    // The result is five tab-separated fields: configuration name, user,
                    // plain-text password and two empty fields. User and password are replaced by
                    // \x01 unless NeedRealConnectionToCancelQuery returns true.
                    bool needRealConnection = NeedRealConnectionToCancelQuery();
                    return string.Format("{0}\t{1}\t{2}\t{3}\t{4}",
                                        _configurationName,
                                        (needRealConnection ? _currentUser : "\x01"),
                                        (needRealConnection ? _currentPassword.ToNonSecureString() : "\x01"),
                                        string.Empty,
                                        string.Empty);
                case 23000:
                    // Returns a snapshot array of the exported tables, so later additions by
                    // Cache_OnDataExported do not change what the caller received; if no list
                    // exists, null is returned.
                    ITDCExportedTable[] exportedTables;
                    if (_exportedTables != null)
                    {
                        exportedTables = _exportedTables.ToArray();
                    }
                    else
                    {
                        exportedTables = null;
                    }
                    return exportedTables;
                default:
                    return base.getInfo(Info, dwReserved);
            }
        }


        /// <summary>
        /// NeedRealConnectionToCancelQuery
        /// </summary>
        protected virtual bool NeedRealConnectionToCancelQuery()
        {
            // Returns false in this class, so getInfo(46) withholds credentials unless a subclass
            // overrides this method.
            return false;
        }


        /// <summary>
        /// SetInfo
        /// </summary>
        protected override void setInfo(short Info, object data)
        {
            switch (Info)
            {
                case 45:
                    // Only the first tab-separated token is used, and it is parsed as the target
                    // instance ID.
                    string[] tokens = ((string)data).Split(new char[] { '\t' });
                    long enginID = long.Parse(tokens[0]);
                    DdiX<TConfig> ddiX;
                    lock (_mapId2DdiX)
                    {
                        // The dictionary indexer throws KeyNotFoundException when the ID is not in
                        // the map, for example after that instance was disposed; a collected
                        // target simply leaves ddiX null.
                        if (!_mapId2DdiX[enginID].TryGetTarget(out ddiX))
                        {
                            ddiX = null;
                        }
                    }
                    if (ddiX != null)
                    {
                        // Cancel is called outside the map lock, on the parsed SQL the other
                        // instance currently holds, if any.
                        var parsedSql = ddiX.ParsedSql;
                        if (parsedSql != null)
                        {
                            parsedSql.Cancel();
                        }
                    }
                    break;

                case 46:
                    break;

                case 11:
                    // Stores the user ID and notifies subscribers with the new value.
                    SecureUserID = (string)data;
                    if (OnSecureUserIDChanged != null)
                    {
                        OnSecureUserIDChanged(this, new SecureUserIDChangedEventArgs
                        {
                            SecureUserID = SecureUserID,
                        });
                    }
                    break;

                case 20600:
                    {
                        string externallyAuthenticatedUserString = (string)data;
                        NTAuth.protocol protocol = default(NTAuth.protocol);
                        string externallyIdentifiedUser = null;
                        // A null or empty string resets the protocol to its default and the user
                        // to empty, then raises the event with an empty string.
                        if (string.IsNullOrEmpty(externallyAuthenticatedUserString))
                        {
                            AuthenticationProtocol = default(NTAuth.protocol);
                            ExternallyIdentifiedUser = string.Empty;
                            if (OnExternallyAuthenticatedUserStringChanged != null)
                            {
                                OnExternallyAuthenticatedUserStringChanged(this, new ExternallyAuthenticatedUserStringChangedEventArgs
                                {
                                    ExternallyIdentifiedUserString = string.Empty,
                                });
                            }
                        }
                        else if (NTAuth.CrackParameter(externallyAuthenticatedUserString, ref protocol, ref externallyIdentifiedUser))
                        {
                            // A string that parses but yields the default protocol value is
                            // rejected, because the default is the same value used to mean
                            // "cleared".
                            if (protocol == default(NTAuth.protocol))
                            {
                                throw new Exception("Unknown protocol during setInfo(20600).");
                            }
                            AuthenticationProtocol = protocol;
                            ExternallyIdentifiedUser = externallyIdentifiedUser;

                            if (OnExternallyAuthenticatedUserStringChanged != null)
                            {
                                OnExternallyAuthenticatedUserStringChanged(this, new ExternallyAuthenticatedUserStringChangedEventArgs
                                {
                                    ExternallyIdentifiedUserString = externallyAuthenticatedUserString,
                                });
                            }
                        }
                        else
                        {
                            // Any string that CrackParameter cannot parse throws, and the previous
                            // protocol and user are kept.
                            throw new Exception("Unrecognized string during setInfo(20600).");
                        }
                        break;
                    }

                case 20603:
                    {
                        string password = (string)data;
                        // A null password is stored as an empty SecureString, so SecurePassword is
                        // non-null after any 20603 call.
                        if (password != null)
                        {
                            SecurePassword = password.ToSecureString(false);
                        }
                        else
                        {
                            SecurePassword = string.Empty.ToSecureString(false);
                        }
                        if (OnSecurePasswordChanged != null)
                        {
                            OnSecurePasswordChanged(this, new SecurePasswordChangedEventArgs
                            {
                                SecurePassword = SecurePassword,
                            });
                        }
                    }
                    break;


                case 49:
                    // The data must be a boxed uint; any other boxed type throws
                    // InvalidCastException on unboxing, and the same holds for code 50.
                    _clientProcessID = (uint)data;
                    break;

                case 50:
                    _clientThreadID = (uint)data;
                    break;

                default:
                    base.setInfo(Info, data);
                    break;
            }
        }


        /// <summary>
        /// GetConfiguration
        /// </summary>
        protected virtual TConfig GetConfiguration(string configurationName)
        {
            // The configuration is created once per instance. configurationName takes effect only
            // on the first call, and later calls return the same object whatever name they pass.
            if (_config == null)
            {
                _config = new TConfig();
                _config.SetConfigurationName(configurationName);
            }
            return _config;
        }


        /// <summary>
        /// GetCredentialsProvider
        /// </summary>
        protected virtual ICredentialsProvider GetCredentialsProvider(string user, SecureString password)
        {
            return new CredentialsProvider(new Credentials.Credentials(user, password));
        }


        /// <summary>
        /// Connect
        /// </summary>
        protected override void connect(string ConfigurationName, string User, SecureString Password)
        {
            try
            {
                // Rethrows the failure stored by the static constructor, so connect fails the same
                // way on every attempt.
                var ex = StaticInitializationException;
                if (ex != null)
                {
                    throw ex;
                }

                _configurationName = ConfigurationName;
                // The configuration is resolved before any teardown, so if it throws, the previous
                // reader and providers stay in place.
                IConfiguration tabularDataProviderConfiguration = GetTabularDataProviderConfiguration(ConfigurationName);
                abortIntegration();
                DisposeProviders();

                _dbConnectionProvider = new DbConnectionProvider(this);
                // A user equal to the \x01 marker skips the eager database connection; later,
                // after the provider is built, connect returns early and skips the table probe and
                // the garbage collector setup.
                if (User != "\x01")
                {
                    _dbConnectionProvider.EnsureConnected(false, "DdiX.Connect()");
                }


                var credentialsProvider = GetCredentialsProvider(User, Password);
                var providerProvider = GetProviderProvider();
                _tabularDataProvider = providerProvider.GetProvider(tabularDataProviderConfiguration, credentialsProvider, true);

                // _tabularDataProvider is initialized. Reset the internal user/pass:
                _currentUser = User;
                // The user and password are kept so that getInfo(46) can hand them out when
                // NeedRealConnectionToCancelQuery allows it.
                _currentPassword = Password;  // stored only for Info_DriverID

                if (User == "\x01")
                {
                    return;
                }

                // The result is discarded. Any exception from listing the root entities leaves
                // connect and is logged as a Connect failure.
                getTables(string.Empty);

                // A collector left from an earlier connection is disposed before a new one may be
                // created.
                DisposeORMGarbageCollector();
                // The garbage collector and export tracking start only when Level1CachingWithSql
                // is set and the provider is an IOrmProvider.
                if (_config.CachingFeatures.HasFlag(CachingFeatures.Level1CachingWithSql))
                {
                    var ormProvider = _tabularDataProvider as IOrmProvider;
                    if (ormProvider != null)
                    {
                        _ormCacheGarbageCollector = new GarbageCollector(ormProvider.Cache.Config);
                        ormProvider.Cache.OnDataExported += Cache_OnDataExported;
                    }
                }

            }
            catch (Exception ex)
            {
                LogException(ExceptionToLog.Connect, ex);
                throw;
            }
        }


        /// <summary>
        /// Cache_OnDataExported
        /// </summary>
        private void Cache_OnDataExported(object sender, DataExportedEventArgs e)
        {
            // Exports are recorded only while the list exists; getInfo(23000) returns a copy of
            // them.
            if (_exportedTables != null)
            {
                _exportedTables.Add(TDCExportedTable.FromDataExportedEventArgs(e));
            }
        }


        /// <summary>
        /// ReconnectIfNeeded
        /// </summary>
        private void ReconnectIfNeeded()
        {
        }


        /// <summary>
        /// EditConfiguration
        /// </summary>
        protected override object editConfiguration(string configurationName, IntPtr hwnd, object extra)
        {
            string progId = GetConfigProgID();

            // Resolves the configuration editor as a COM class by ProgID and throws COMException
            // if that ProgID is not registered.
            Type t = Type.GetTypeFromProgID(progId);
            if (null == t)
            {
                throw new COMException("Progid not found: " + progId);
            }

            object o1 = Activator.CreateInstance(t);
            IDdiConfigurationDefinitionLib.IDdiConfiguration idc1 = (IDdiConfigurationDefinitionLib.IDdiConfiguration)o1;
            idc1.EditConfiguration(configurationName, hwnd, extra);

            // The editor works through its own UI, and this method always returns null.
            return null;
        }


        /// <summary>
        /// AddThisInMap
        /// </summary>
        private long AddThisInMap()
        {
            long id;
            lock (_mapId2DdiX)
            {
                // The ID is assigned and the entry stored under the same lock, so two constructors
                // running at once cannot get the same ID.
                id = ++_nextID;
                _mapId2DdiX[id] = new WeakReference<DdiX<TConfig>>(this);
            }
            return id;
        }


        /// <summary>
        /// RemoveThisFromMap
        /// </summary>
        private void RemoveThisFromMap()
        {
            lock (_mapId2DdiX)
            {
                // Removing an ID that is not present does nothing, so repeated disposal is
                // harmless.
                _mapId2DdiX.Remove(_myID);
            }
        }


        /// <summary>
        /// DisposeORMGarbageCollector
        /// </summary>
        private void DisposeORMGarbageCollector()
        {
            if (_ormCacheGarbageCollector != null)
            {
                _ormCacheGarbageCollector.Dispose();
                _ormCacheGarbageCollector = null;
            }
        }


        /// <summary>
        /// DisposeParsedSql
        /// </summary>
        private void DisposeParsedSql()
        {
            // The property is read once into a local, so the null check and Dispose act on the
            // same object.
            var parsedSql = ParsedSql;
            if (parsedSql != null)
            {
                parsedSql.Dispose();
                ParsedSql = null;
            }
        }


        /// <summary>
        /// LogException
        /// </summary>
        private void LogException(ExceptionToLog exceptionToLog, Exception ex, string extraMsg = null)
        {
            // Without a configuration there is no name to record, so the exception is sent only to
            // the debugger output.
            if (_config == null)
            {
                Kernel.OutputDebugString("NULL == _config");
                Kernel.OutputDebugString(ZalviRo.Core.ExceptionBase.GetMessage(true, ex, 15, true));
                return;
            }

            try
            {
                string sRENRINOProgramDataFolder = (new SettingsFolders()).GetRENRINOProgramDataFolder();
                // Each entry is appended to TabularDataLog\TD.log under the program data folder,
                // with a line of 77 dashes as separator, then configuration name, user IDs,
                // Windows user, executable path and a millisecond timestamp.
                string sLogFile = Path.Combine(sRENRINOProgramDataFolder, @"TabularDataLog\TD.log");

                SimpleLogFileWriter sw = new SimpleLogFileWriter(sLogFile);
                sw.WriteLine(new string('-', 77));
                sw.Write(_config.ConfigurationName + " (user: ");
                if (SecureUserID == null)
                {
                    sw.Write("<null>");
                }
                else
                {
                    sw.Write("[" + SecureUserID + "]");
                }

                sw.Write(", ExternallyIdentifiedUser: ");
                if (ExternallyIdentifiedUser == null)
                {
                    sw.Write("<null>");
                }
                else
                {
                    sw.Write("[" + ExternallyIdentifiedUser + "]");
                }

                sw.WriteLine(", Windows User: [" + (Environment.UserDomainName ?? "<null>") + @"\" + (Environment.UserName ?? "<null>") + "])");
                sw.WriteLine(ZalviRo.Core.Diagnostics.Process.GetCurrentProcessExecutableFilePath());
                sw.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff"));

                // The kind is written in brackets, with the extra message after "; " when one is
                // given, for example "[Connect]; detail".
                string sMessage = "[" + exceptionToLog + "]";
                if (extraMsg != null)
                {
                    sMessage += "; " + extraMsg;
                }

                sw.WriteLine(sMessage);

                sw.WriteLine(string.Empty);

                // Up to 10 levels of exception messages are written here, compared with 15 in the
                // debugger path above.
                var sAllMessagesAndPingbackDebugInfo = ZalviRo.Core.ExceptionBase.GetMessage(true, ex, 10, true);
                sw.WriteLine(sAllMessagesAndPingbackDebugInfo);
                sw.WriteLine(string.Empty);

                var sStackTrace = ex.StackTrace;

                if (string.IsNullOrEmpty(sStackTrace))
                {
                    sw.WriteLine(@"no stack trace...");
                }
                else
                {
                    sw.WriteLine(sStackTrace);
                }
                sw.WriteLine(string.Empty);
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// true once disposed
        /// </summary>
        private bool _disposed = false;


        /// <summary>
        /// Dispose
        /// </summary>
        public override void Dispose()
        {
            // Calls dispose(true), which disposes the ORM garbage collector once and removes this
            // instance from the ID map.
            dispose(true);
        }


        /// <summary>
        /// Dispose
        /// </summary>
        /// <param name="disposing">Disposing = true: handle managed and unmanaged resources, Disposing = false: only handle unmanaged resources</param>
        private void dispose(bool disposing)
        {
            // The base class is disposed on every call, including calls from the finalizer;
            // _disposed guards only the ORM garbage collector.
            base.Dispose();

            if (disposing && (!this._disposed))
            {
                this._disposed = true;  // Prevent double-dispose.

                DisposeORMGarbageCollector();
            }

            try
            {
                // Any exception from removing the map entry is swallowed, so disposal always
                // completes.
                RemoveThisFromMap();
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// Helper methods
        /// </summary>
        private DdiLoginInformation DdiLoginInformation
        {
            get
            {
                // The login information is fetched once per instance and then reused, so later
                // changes to the configured name have no effect.
                if (_ddiLoginInformation == null)
                {
                    _ddiLoginInformation = ZalviRo.TabularData.Ddi.IDdi.Cpp.Helper.GetDdiLoginInformation(GetSqlServerDdiConfigurationName());
                }
                return _ddiLoginInformation;
            }
        }

        public virtual string GetSqlServerDdiConfigurationName()
        {
            // Reads _config, so it needs GetConfiguration to have run first; the SQL Server user
            // and password lookups depend on it through DdiLoginInformation.
            return _config.SqlServerDdiConfigurationName;
        }

        public virtual string GetSqlServerUser()
        {
            return DdiLoginInformation.UserId;
        }

        public virtual SecureString GetSqlServerPassword()
        {
            return DdiLoginInformation.Password;
        }

        public virtual string GetStagingDatabase()
        {
            // Comes straight from the configuration object, just like the SQL Server configuration
            // name.
            return _config.StagingDatabase;
        }
    }
}
