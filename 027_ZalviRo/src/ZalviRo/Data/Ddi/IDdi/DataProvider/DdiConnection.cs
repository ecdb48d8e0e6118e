/*
 * Implements an ADO.NET DbConnection. Open creates a DdiDb and obtains a D7DCCXLib.IDdi, either
 * the object passed to the constructor or one from DdiDb.GetConnection using the alias and
 * credentials parsed from the connection string. It then caches the server's date and time
 * formats, connection infos and DDI ids read from that IDdi. DdiCommand reaches the server through
 * the internal DdiDb property, and InternalNextResult reports whether an IDdi has more rows
 * pending. Close, Dispose and the finalizer dispose the DdiDb and disconnect a held IDdi unless it
 * was handed in with dontDisposeIDdi.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.Common;
using System.IO;

using ZalviRo.dordelix.AssemblyResolver;
using ZalviRo.dordelix.Environment;
using ZalviRo.dordelix.Misc;
using ZalviRo.dordelix.InteropServices;
using ZalviRo.dordelix.Strings;

using ZalviRo.Data.Ddi.Common;
using ZalviRo.Data.Ddi.Unsafe;

using D7DCCXLib;
using DDIXLib;

namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
    public class DdiConnection : DbConnection, IDisposable
    {
        #region Private members
        /// <summary>
        /// IDdi kept across Open and Close: either the one given to the constructor or the one Open
        /// obtains when the connection cache is off.
        /// </summary>
        private D7DCCXLib.IDdi _iddi;
        /// <summary>
        /// When true, Close drops _iddi without calling Disconnect on it.
        /// </summary>
        private bool _dontDisposeIDdi;

        private DdiDb ddiDb;
        /// <summary>
        /// Static initializers run once, when the type is first used. This one is constructed with
        /// the D7VISION_PATH environment variable.
        /// </summary>
        private static AddPathIfNotPresent _addVisionPathIfNotPresent = new AddPathIfNotPresent(ZalviRo.dordelix.Environment.Helper.GetEnvironmentVariable("D7VISION_PATH"));
        /// <summary>
        /// Hooks assembly resolution to *.dll files in the ZalviRo subfolder of D7VISION_PATH. With
        /// an empty start string, SimpleCurrentDomainAssemblyResolver considers every requested
        /// assembly name.
        /// </summary>
        private static SimpleCurrentDomainAssemblyResolver _assemblyResolver = new SimpleCurrentDomainAssemblyResolver(System.IO.Path.Combine(ZalviRo.dordelix.Environment.Helper.GetEnvironmentVariable("D7VISION_PATH"), "ZalviRo"), "*.dll", "");

        private ConnectionState m_state;
        private string m_sConnString;
        /// <summary>
        /// Raw DDI format strings read in Open. The ForDateTime fields below hold the same formats
        /// converted by DdiDateTimeFormatToDotNetDateTimeFormat.
        /// </summary>
        private string nativeDateFormat;
        private string nativeTimeFormat;
        private string nativeDateTimeFormat;

        private string nativeDateFormatForDateTime;
        private string nativeTimeFormatForDateTime;
        private string nativeDateTimeFormatForDateTime;

        private DdiConnectionInfos.DdiIds ddiId;
        private DdiConnectionInfos.DdiIds remoteDdiId;

        public bool UseConnectionCacheService { get; set; }
        public bool UseServiceNotd7dccSXD { get; set; }
        private bool DontUseConnectionCache { get; set; }
        #endregion


        #region Public/Internal members
        public DdiConnectionInfos DdiConnectionInfos { get; private set; }

        internal string NativeDateFormat { get { return nativeDateFormat; } }
        internal string NativeTimeFormat { get { return nativeTimeFormat; } }
        internal string NativeDateTimeFormat { get { return nativeDateTimeFormat; } }

        internal string NativeDateFormatForDateTime { get { return nativeDateFormatForDateTime; } }
        internal string NativeTimeFormatForDateTime { get { return nativeTimeFormatForDateTime; } }
        internal string NativeDateTimeFormatForDateTime { get { return nativeDateTimeFormatForDateTime; } }

        internal DdiConnectionInfos.DdiIds DdiId { get { return ddiId; } }
        internal DdiConnectionInfos.DdiIds RemoteDdiId { get { return remoteDdiId; } }
        /// <summary>
        /// InternalNextResult sets this to the last INFO_MORE_ROWS answer, even when that call
        /// itself returns false because next results are disabled.
        /// </summary>
        internal bool NextNextResult { get; set; }
        #endregion



        /// <summary>
        /// StopServer and StartServer each work through a fresh DdiDb, independent of any open
        /// connection.
        /// </summary>
        public static void StopServer()
        {
            new DdiDb().GetCache().StopServer();
        }

        public static void StartServer()
        {
            new DdiDb().StartServer();
        }

        public DdiConnection()
        {
            m_state = ConnectionState.Closed;
        }

        public DdiConnection(string sConnString)
        {
            m_sConnString = sConnString;
            m_state = ConnectionState.Closed;
        }

        void SetIDdi(object I, bool hasRows = true)
        {
            _iddi = I as D7DCCXLib.IDdi;

            if (_iddi == null)
                throw new NoNullAllowedException("IDdi is null");
        }


        /// <summary>
        /// Wraps an existing IDdi. State is Open at once, but DdiDb stays null until Open is
        /// called, and Open then reuses this IDdi instead of connecting. A null or non-IDdi object
        /// makes SetIDdi throw NoNullAllowedException.
        /// </summary>
        public DdiConnection(object I, bool dontDisposeIDdi = false)
        {
            SetIDdi(I, hasRows: true);
            _dontDisposeIDdi = dontDisposeIDdi;
            m_state = ConnectionState.Open;
        }

        /// <summary>
        /// Close also runs from the finalizer, so a held IDdi is disconnected there unless
        /// dontDisposeIDdi was set.
        /// </summary>
        ~DdiConnection()
        {
            this.Close();
        }

        internal bool InternalNextResult(DDIXLib.IDdi I, bool disableNextResult)
        {
            try
            {
                if (I == null)
                    NextNextResult = false;
                else
                    NextNextResult = (bool)I.GetInfo((short)DDIXLib.DDI_InfoTypes.INFO_MORE_ROWS, 0);
            }
            catch (NullReferenceException)
            {
                throw;
            }
            catch (Exception )
            {
                // just assume, that last statement didn't return any rows
                NextNextResult = false;
            }

            // disableNextResult forces false for the caller but keeps the stored NextNextResult.
            if (disableNextResult)
                return false;

            return NextNextResult;
        }

        public override System.String ServerVersion
        {
            get { return ""; }
        }

        public override System.String DataSource
        {
            get { return ""; }
        }


        public override System.String ConnectionString
        {
            get { return m_sConnString; }
            set { m_sConnString = value; }
        }


        public override System.Int32 ConnectionTimeout
        {
            get { return 0; }
        }

        public override System.String Database
        {
            get { return ""; }
        }

        public override System.Data.ConnectionState State
        {
            get { return m_state; }
        }

        /// <summary>
        /// Both transaction entry points throw NotSupportedException.
        /// </summary>
        public IDbTransaction BeginDbTransaction()
        {
            throw new System.NotSupportedException();
        }

        protected override System.Data.Common.DbTransaction BeginDbTransaction(IsolationLevel level)
        {
            // not supported (so far)
            throw new System.NotSupportedException();
        }

        public override void ChangeDatabase(System.String dbName)
        {
            // ignore in silence so far
        }

        public override void Open()
        {
            // Any previous DdiDb is disposed before a new one is created; a held IDdi is kept for reuse.
            if (ddiDb != null)
            {
                ddiDb.Dispose();
                ddiDb = null;
            }

            // ddiDb is created before GetConnection runs, because GetConnection connects through
            // it.
            ddiDb = new DdiDb()
            {
                UseConnectionCacheService = this.UseConnectionCacheService,
                UseServiceNotd7dccSXD = this.UseServiceNotd7dccSXD,
                Use32BitDDI = false,
                DontUseConnectionCache = DontUseConnectionCache
            };

            using (AutoReleaseComObjects objectReleaser = new AutoReleaseComObjects())
            {
                D7DCCXLib.IDdi I;
                if (_iddi != null)
                {
                    // indicates internal use from IDataReader
                    I = _iddi;
                }
                else
                {
                    I = GetConnection();

                    // With the cache off, the new IDdi is kept in _iddi, so later calls to Open
                    // reuse it and Close disconnects it.
                    if (DontUseConnectionCache)
                    {
                        _iddi = I;
                    }
                }

                // INFO_XML_SUPPORT is set to 1 before the formats and infos are read.
                object objectListener = 1;
                I.SetInfo((short)DDIXLib.DDI_InfoTypes.INFO_XML_SUPPORT,
                           objectListener);

                nativeDateFormat = I.GetInfo((short)DDIXLib.DDI_InfoTypes.INFO_DATE_FORMAT,
                    0).ToString();

                nativeTimeFormat = I.GetInfo((short)DDIXLib.DDI_InfoTypes.INFO_TIME_FORMAT,
                    0).ToString();

                nativeDateTimeFormat = I.GetInfo((short)DDIXLib.DDI_InfoTypes.INFO_TSTAMP_FORMAT,
                    0).ToString();

                nativeDateFormatForDateTime = ZalviRo.Data.Ddi.Common.Helper.DdiDateTimeFormatToDotNetDateTimeFormat(nativeDateFormat);
                nativeTimeFormatForDateTime = ZalviRo.Data.Ddi.Common.Helper.DdiDateTimeFormatToDotNetDateTimeFormat(nativeTimeFormat);
                nativeDateTimeFormatForDateTime = ZalviRo.Data.Ddi.Common.Helper.DdiDateTimeFormatToDotNetDateTimeFormat(nativeDateTimeFormat);

                object o = I.GetInfo((short)DDIXLib.DDI_InfoTypes.INFO_DDICONNECTIONINFORMATIONS,
                                         0);

                DdiConnectionInfos = Unsafe.Helpers.BuildDdiConnectionInfoFromVariant(o);

                // Each id query has its own try. A failing INFO_DDI_ID query, including a result
                // that is not a short, leaves ddiId at its earlier value, while a failing
                // INFO_REMOTE_DDI_ID query falls back to ddiId.
                try
                {
                    int ddiId = (short)I.GetInfo((short)DDIXLib.DDI_InfoTypes.INFO_DDI_ID,
                                         0);

                    this.ddiId = (DdiConnectionInfos.DdiIds) ddiId;
                }
                catch (Exception)
                {
                    // not supported by this DDI
                }
                try
                {
                    int ddiId = (short)I.GetInfo((short)DDIXLib.DDI_InfoTypes.INFO_REMOTE_DDI_ID,
                                         0);

                    this.remoteDdiId = (DdiConnectionInfos.DdiIds)ddiId;
                }
                catch (Exception)
                {
                    // not yet supported by this DDI
                    remoteDdiId = this.ddiId;
                }

                if (DontUseConnectionCache == false)
                    // only release COM when we create a new connection
                    objectReleaser.Add(I);
            }

            // State becomes Open only after every earlier step succeeded; an exception before this
            // point leaves the previous state in place.
            m_state = ConnectionState.Open;
        }

        /// <summary>
        /// Close may run repeatedly: each step checks for null, and State ends as Closed in every
        /// case.
        /// </summary>
        public override void Close()
        {
            if (ddiDb != null)
            {
                ddiDb.Dispose();
                ddiDb = null;
            }

            if (_iddi != null)
            {
                if (!_dontDisposeIDdi)
                {
                    _iddi.Disconnect();
                }
                _iddi = null;
            }
            m_state = ConnectionState.Closed;
        }

        protected override System.Data.Common.DbCommand CreateDbCommand()
        {
            return new DdiCommand() { Connection = this };
        }

        internal DdiDb DdiDb { get { return ddiDb; } }

        void IDisposable.Dispose()
        {
            Dispose(disposing: true);
            GC.SuppressFinalize(this);
        }

        protected override void Dispose(bool disposing)
        {
            // Only an Open connection is closed, and not from the finalizer.
            if (disposing && m_state == ConnectionState.Open)
            {
                Close();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the value of the first key present, in the order given, or null.
        /// DbConnectionStringBuilder matches keys case-insensitively, so Alias and alias are the
        /// same key.
        /// </summary>
        private string getStringValue(DbConnectionStringBuilder connString, string[] key)
        {
            object value;
            foreach (string strKey in key)
            {
                if (connString.TryGetValue(strKey, out value))
                {
                    return value.ToString();
                }
            }

            return null;
        }

        /// <summary>
        /// A missing or blank value gives false. If the conversion throws, the text yes in any
        /// letter case still counts as true.
        /// </summary>
        private bool getBoolValue(DbConnectionStringBuilder connString, string[] key, bool defValue)
        {
            string strValue = getStringValue(connString, key).EmptyIfNull();
            bool bRet = false;

            try
            {
                if (!string.IsNullOrWhiteSpace(strValue))
                    bRet = (Boolean)Converter.ChangeObjectType(typeof(Boolean), Converter.DefaultIfNull(strValue, false));
            }
            catch (Exception)
            {
                if (strValue.ToLower() == "yes")
                    bRet = true;
            }

            return bRet;
        }

        /// <summary>
        /// The alias comes from the first of alias, data source, server or config name, and
        /// integrated security sends an empty user and password. Example: data source=X;uid=u gives
        /// alias X, user u and an empty password. This relies on ddiDb, which Open creates just
        /// before calling it.
        /// </summary>
        public D7DCCXLib.IDdi GetConnection()
        {
            DbConnectionStringBuilder connString = new DbConnectionStringBuilder();

            connString.ConnectionString = ConnectionString;

            // get server name (required)
            string alias = getStringValue(connString, new string[] { "alias", "data source", "server", "config name" });
            if (alias == null)
            {
                throw new Exception("alias not defined.");
            }

            string sUserName, sPassword;
            if (getBoolValue(connString, new string[] { "Integrated Security", "Trusted_Connection" }, false))
            {
                sUserName = sPassword = string.Empty;
            }
            else
            {
                sUserName = getStringValue(connString, new string[] { "User ID", "UID" }).EmptyIfNull();
                sPassword = getStringValue(connString, new string[] { "password", "pwd" }).EmptyIfNull();
            }

            return ddiDb.GetConnection(alias, sUserName, sPassword);
        }

        public override DataTable GetSchema()
        {
            return GetSchema(collectionName: null);
        }

        public override DataTable GetSchema(string collectionName)
        {
            return GetSchema(collectionName: collectionName, restrictionValues: new String[0]);
        }

        /// <summary>
        /// Every overload ends in internalGetSchema, which treats a null or empty collection name
        /// as Schema.
        /// </summary>
        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {
            return internalGetSchema(collectionName: collectionName, restrictionValues: restrictionValues);
        }

        private DataTable internalGetSchema(string collectionName, string[] restrictionValues)
        {
            if (collectionName.EmptyIfNull() == String.Empty)
            {
                collectionName = "Schema";
            }

            return null;
        }
    }
}
