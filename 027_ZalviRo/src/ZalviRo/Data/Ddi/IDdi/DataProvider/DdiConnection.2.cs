/*
 * Opens and closes native Ddi sessions for ADO.NET. Open creates a DdiDb with the caching flags
 * and obtains a native handle: the one already held, or a new one built from the alias and
 * credentials in the connection string. It then reads the server's date, time and date-time
 * formats plus its architecture ids, and marks the connection open; DdiCommand then runs SQL
 * through the DdiDb exposed here. Close disposes that DdiDb and disconnects a held handle unless
 * told not to. Transactions are not supported, and schema queries return null.
 */
using ZalviRo.Data.Ddi.Common;
using ZalviRo.Data.Ddi.Unsafe;
using ZalviRo.ggotools.InteropServices;
using ZalviRo.ggotools.Misc;
using ZalviRo.ggotools.Strings;
using D7DCCXLib;
using DDIXLib;
using System;
using System.Data;
using System.Data.Common;

namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
    public class DdiConnection : DbConnection, IDbConnection
    {
        private ZalviRo.Data.Ddi.Common.DdiConnectionInfos.DdiIds ddiId;
        /// <summary>
        /// Copied into the DdiDb created by each Open, so a change takes effect at the next Open.
        /// </summary>
        public bool UseConnectionCacheService { get; set; }

        /// <summary>
        /// Native handle kept across Open calls. It is supplied by the object constructor, or kept
        /// from GetConnection when DontUseConnectionCache is true; Close disconnects and clears it.
        /// </summary>
        private D7DCCXLib.IDdi _iddi;
        /// <summary>
        /// When true, Close drops the handle without calling Disconnect.
        /// </summary>
        private bool _dontDisposeIDdi;

        private DdiDb ddiDb = null;

        /// <summary>
        /// Like UseConnectionCacheService, read only when Open builds the DdiDb.
        /// </summary>
        public bool Use32BitDDI { get; set; }
        /// <summary>
        /// In Open, decides whether the handle from GetConnection is kept in _iddi (true) or queued
        /// for release when Open ends (false); it is also passed to DdiDb.
        /// </summary>
        private bool DontUseConnectionCache
        { get; set; }


        private System.Data.ConnectionState m_state;
        private string m_sConnString;
        private string nativeDateFormat;
        private string nativeTimeFormat;
        private string nativeDateTimeFormat;
        /// <summary>
        /// The plain fields hold the formats as the native interface reports them. The ForDateTime
        /// fields hold the same formats converted by Helper into .NET format strings. All are reset
        /// on each Open.
        /// </summary>
        private string nativeDateFormatForDateTime;
        private string nativeTimeFormatForDateTime;
        private string nativeDateTimeFormatForDateTime;

        internal string NativeDateFormat
        { get { return nativeDateFormat; } }
        internal string NativeTimeFormat { get { return nativeTimeFormat; } }
        internal string NativeDateTimeFormat { get { return nativeDateTimeFormat; } }

        internal string NativeDateFormatForDateTime { get { return nativeDateFormatForDateTime; } }
        internal string NativeTimeFormatForDateTime { get { return nativeTimeFormatForDateTime; } }
        internal string NativeDateTimeFormatForDateTime { get { return nativeDateTimeFormatForDateTime; } }

        internal ZalviRo.Data.Ddi.Common.DdiConnectionInfos.DdiIds DdiId { get { return ddiId; } }

        private ZalviRo.Data.Ddi.Common.DdiConnectionInfos.DdiIds remoteDdiId;
        internal ZalviRo.Data.Ddi.Common.DdiConnectionInfos.DdiIds RemoteDdiId { get { return remoteDdiId; } }

        /// <summary>
        /// Set by InternalNextResult from the handle's has-rows info.
        /// </summary>
        internal bool NextNextResult { get; set; }



        /// <summary>
        /// Both static methods work on a newly created DdiDb, not on the instance of any open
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

        /// <summary>
        /// The as-cast yields null for an object that is not a D7DCCXLib.IDdi, so a wrong type also
        /// throws NoNullAllowedException.
        /// </summary>
        private void SetIDdi(object I, bool hasRows = true)
        {

            _iddi = I as D7DCCXLib.IDdi;
            if (_iddi == null)
                throw new NoNullAllowedException("IDdi is null");


        }

        /// <summary>
        /// Wraps an existing handle and is marked Open at once, without creating the DdiDb that
        /// Open creates. Calling Open later builds one and reuses this handle.
        /// </summary>
        public DdiConnection(object I, bool dontDisposeIDdi = false)
        {
            SetIDdi(I);
            _dontDisposeIDdi = dontDisposeIDdi;
            m_state = ConnectionState.Open;
        }

        /// <summary>
        /// The finalizer calls Close, so an undisposed connection still disconnects its held handle
        /// unless dontDisposeIDdi was set.
        /// </summary>
        ~DdiConnection()
        {
            Close();
        }

        /// <summary>
        /// Records in NextNextResult whether the handle reports rows. A null handle, or any
        /// exception other than NullReferenceException, records false; NullReferenceException is
        /// rethrown. With disableNextResult the value is still recorded, but false is returned.
        /// </summary>
        internal bool InternalNextResult(DDIXLib.IDdi I, bool disableNextResult)
        {
            try
            {
                if (I == null) NextNextResult = false;
                else NextNextResult = (bool)I.GetInfo((short)(D7DCC_INFO.I_HASROWS));
            }
            catch (System.NullReferenceException)
            {
                throw;
            }

            catch (Exception)
            {
                NextNextResult = false;
            }
            if (disableNextResult) return false;
            else return NextNextResult;
        }

        public override string ServerVersion
        {
            get { return ""; }
        }


        public override string DataSource
        {
            get { return ""; }
        }

        public override string ConnectionString
        {
            get { return m_sConnString; }
            set { m_sConnString = value; }
        }

        public override int ConnectionTimeout
        {
            get { return 0; }
        }

        public override string Database
        {
            get { return ""; }
        }

        public override ConnectionState State
        {
            get { return m_state; }
        }

        public IDbTransaction BeginDbTransaction()
        {
            throw new NotSupportedException();

        }

        protected override DbTransaction BeginDbTransaction(IsolationLevel level)
        {
            throw new NotSupportedException();

        }




        public override void ChangeDatabase(string dbName)
        {
        }




        public override void Open()
        {
            // without this, opening multiple time a connection with an "_iddi" might fail.

            if (ddiDb != null)
            {
                ddiDb.Dispose();
                ddiDb = null;
            }

            // The DdiDb must exist before GetConnection below, which calls into it, and it takes
            // the flags as they are now.
            ddiDb = new DdiDb()
            {
                UseConnectionCacheService = UseConnectionCacheService,
                Use32BitDDI = Use32BitDDI,
                DontUseConnectionCache = DontUseConnectionCache
            };

            using (AutoReleaseComObjects autoRelease = new AutoReleaseComObjects())
            {

                D7DCCXLib.IDdi I;

                // A held handle is reused; otherwise a new one comes from the connection string
                // and is kept only when DontUseConnectionCache is true.
                if (_iddi != null)
                    I = _iddi;
                else
                {
                    I = GetConnection();
                    if (DontUseConnectionCache)
                        _iddi = I;
                }
                I.SetInfo(31000, 1);

                nativeDateFormat = I.GetInfo((short)(D7DCC_INFO.I_DATEFORMAT)).ToString();
                nativeTimeFormat = I.GetInfo((short)(D7DCC_INFO.I_TIMEFORMAT)).ToString();
                nativeDateTimeFormat = I.GetInfo((short)(D7DCC_INFO.I_DATETIMEFORMAT)).ToString();

                nativeDateFormatForDateTime = ZalviRo.Data.Ddi.Common.Helper.DdiDateTimeFormatToDotNetDateTimeFormat(nativeDateFormat);
                nativeTimeFormatForDateTime = ZalviRo.Data.Ddi.Common.Helper.DdiDateTimeFormatToDotNetDateTimeFormat(nativeTimeFormat);
                nativeDateTimeFormatForDateTime = ZalviRo.Data.Ddi.Common.Helper.DdiDateTimeFormatToDotNetDateTimeFormat(nativeDateTimeFormat);

                ZalviRo.Data.Ddi.Unsafe.Helpers.BuildDdiConnectionInfoFromVariant((object)I.GetInfo((short)(D7DCC_DDI.DDI_IDLOGIN)));

                // If this read fails, ddiId keeps the value from the previous Open, or its default
                // on the first one.
                try
                {
                    short _ddiId = (short)I.GetInfo((short)(D7DCC_INFO.I_DDIID)); ddiId = (DdiConnectionInfos.DdiIds)_ddiId;
                }
                catch (Exception)
                {
                }

                try
                {
                    // When the architecture id cannot be read, the remote id falls back to the
                    // local ddiId just read.
                    short _ddiId = (short)I.GetInfo((short)(D7DCC_INFO.I_DDXARCHITECTURE)); remoteDdiId = (DdiConnectionInfos.DdiIds)_ddiId;
                }
                catch (Exception)
                {
                    remoteDdiId = ddiId;
                }

                // With caching on, the handle in hand is released when this using block ends,
                // whether it came from GetConnection or was already held in _iddi.
                if (!DontUseConnectionCache)
                    autoRelease.Add(I);

            }


            // State turns Open only after all info reads, so an exception from GetConnection or
            // GetInfo leaves the earlier state in place.
            m_state = ConnectionState.Open;
        }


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
                    _iddi.Disconnect();

                _iddi = null;
            }
            // State becomes Closed whether or not a handle was held.
            m_state = ConnectionState.Closed;
        }

        /// <summary>
        /// The command is attached to this connection but has no transaction.
        /// </summary>
        protected override DbCommand CreateDbCommand()
        {
            DbCommand cmd = new DdiCommand();
            cmd.Connection = this;
            return cmd;
        }

        internal DdiDb DdiDb { get { return ddiDb; } }
        void IDisposable.Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// With disposing false nothing is closed here; the finalizer above calls Close itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && m_state == ConnectionState.Open)
                Close();
            base.Dispose(disposing);
        }

        /* a connection string supports these keywords:
         * one of the keywords "alias", "data source", "server", or "config name"
         * represent the value (alias) 
         * 
         * two more keywork : user ID and password represent user login and passwords
         * or "Integrated Security" replaced by  "Trusted_Connection", should be yes or true
         * */

        private string getStringValue(DbConnectionStringBuilder connString, string[] key)
        {
            
            // Keys are tried in the given order and the first one present wins; if none is present
            // the result is null. DbConnectionStringBuilder matches keys without regard to case.
            foreach(string test in key)
            {
                object val;
                if (connString.TryGetValue(test, out val))
                {
                    return val.ToString();
                }

            }
            return null;
        }

        /// <summary>
        /// A missing or blank value gives false. Otherwise the text goes through Converter, and if
        /// that throws, "yes" in any letter case gives true and anything else gives false.
        /// </summary>
        private bool getBoolValue(DbConnectionStringBuilder connString, string[] key, bool defValue)
        {
            string s = getStringValue(connString, key).EmptyIfNull();
            bool boolValue = false;

            try
            {
                if (!string.IsNullOrWhiteSpace(s))
                {
                    boolValue = (bool)Converter.ChangeObjectType(typeof(bool), Converter.DefaultIfNull(s, false));
                }

            }
            catch (Exception)
            {
                if (s.ToLower() == "yes") boolValue = true;
            }

            return boolValue;
        }

        public D7DCCXLib.IDdi GetConnection()
        {
            var connString = new DbConnectionStringBuilder()
            {
                ConnectionString = ConnectionString
            };

            // Example: "Server=db1;UID=u;PWD=p" gives alias "db1", user "u" and password "p".
            // Adding "Trusted_Connection=yes" makes both credentials empty.
            string alias = getStringValue(connString, new string[] { "alias", "data source", "server", "config name" });
            if (alias == null)
                throw new Exception("alias not defined.");

            string username, password;
            if (!getBoolValue(connString, new string[] { "Integrated Security", "Trusted_Connection" }, false))
            {
                username = getStringValue(connString, new string[] { "User ID", "UID" }).EmptyIfNull();
            
                password = getStringValue(connString, new string[] { "password", "pwd" }).EmptyIfNull();
            } else
            {
                username = password = string.Empty;
            }

            
            // Needs the DdiDb that only Open sets.
            return ddiDb.GetConnection(alias, username, password);


        }


        public override DataTable GetSchema()
        {
            return GetSchema(null);
        }

        public override DataTable GetSchema(string collectionName)
        {

            return GetSchema(collectionName, new string[0]);
        }





        public override DataTable GetSchema(string collectionName, string[] restrictionValues)
        {

            return internalGetSchema(collectionName, restrictionValues);

        }



        /// <summary>
        /// Every GetSchema overload ends here and gets null for any collection name or
        /// restrictions.
        /// </summary>
        DataTable internalGetSchema(string collectionName, string[] restrictionValues)
        {
            // if collectionName==	null, the default is "Schema"
            collectionName = collectionName.EmptyIfNull();
            if (collectionName == string.Empty) collectionName = ("Schema");

            return null;
        }

    }
}
