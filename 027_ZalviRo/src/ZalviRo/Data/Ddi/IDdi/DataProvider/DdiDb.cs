/*
 * Hands out DDI connections, either directly or through a connection cache server COM object.
 * GetCache creates that server lazily, choosing the COM class from process bitness and the Use*
 * flags. It pings an existing server and recreates it when the RPC server is unavailable,
 * restarting it if it had been started. getConnection either connects a standalone DDI object or
 * starts the cache server and asks it for a connection. The Execute methods then run a command on
 * that connection and pass it out to the caller. A static reference count stops the server when
 * the last instance is disposed. The _resultset members build a fixed five-row table in memory.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Threading;
using System.Runtime.InteropServices;
using ZalviRo.Data.Ddi.Common;
using ZalviRo.dordelix;
using ZalviRo.dordelix.Globalization;

namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
    internal partial class DdiDb : IDisposable
    {
        /// <summary>
        /// Info keys passed to SetInfo and GetInfo in ReadSetSomeInfo and getConnection.
        /// </summary>
        private const short PropInfoUseNet = 31000;
        private const short PropInfoAppConfInfo = 30000;
        private const short PropInfoServerPlatform = 18;
        private const short PropInfoDbmsType = 21;

        /// <summary>
        /// Per-instance cache server. GetCache creates it on first use and replaces it after the
        /// RPC-unavailable error.
        /// </summary>
        private D7DCCXLib.ID7ConnectionCacheServer cacheServer;
        /// <summary>
        /// Created in the static constructor. startServerIfNeeded locks on it, while the other
        /// methods lock on the instance.
        /// </summary>
        private static object synchObj;
        /// <summary>
        /// Static, so shared by every instance even though each instance has its own cacheServer.
        /// StartServer and a restart in GetCache set it; StopServer, a lost connection and the last
        /// Dispose clear it.
        /// </summary>
        private static bool serverStarted = false;
        /// <summary>
        /// Counts live instances. The constructor increments it and Dispose decrements it; at zero
        /// the server is stopped.
        /// </summary>
        private static int refCount = 0;
        /// <summary>
        /// Evaluated once, at type initialization, and selects the 64-bit branch in GetCache.
        /// </summary>
        private static Boolean x64 = ZalviRo.dordelix.Environment.Helper.IsRunningIn64BitMode();
        /// <summary>
        /// GetCache reads these flags only when it creates cacheServer. Changing them afterwards
        /// has no effect until the server is recreated.
        /// </summary>
        internal Boolean UseConnectionCacheService { get; set; }
        internal Boolean UseInProcessCache { get; set; }
        internal Boolean UseServiceNotd7dccSXD { get; set; }
        internal Boolean Use32BitDDI { get; set; }
        internal Boolean DontUseConnectionCache { get; set; }
        /// <summary>
        /// ReadSetSomeInfo rebuilds this for each cached connection. The DontUseConnectionCache
        /// path never sets it.
        /// </summary>
        internal DdiConnectionInfos DdiConnectionInfo { get; private set; }

        #region server
        // Internal start/stop cache server functions
        public void StartServer()
        {
            // GetCache takes the same monitor again. Monitors are reentrant, so the same thread
            // does not block itself.
            lock (this)
            {
                GetCache().StartServer();
                serverStarted = true;
            }
        }

        public void StopServer()
        {
            lock (this)
            {
                // shutdown server if we are using local cache server instance
                if (!UseConnectionCacheService)
                {
                    // Only a non-service cache server is stopped. With the service, just the flag
                    // below is cleared.
                    GetCache().StopServer();
                }
                serverStarted = false;
            }
        }

        #region connection cache service
        /// <summary>
        /// Throws COMException when the ProgID is not registered, matching
        /// ActivatorUtilities.CreateInstance.
        /// </summary>
        private D7DCCXLib.ID7ConnectionCacheServer CreateConnectionCacheService()
        {
            Type connCacheType = Type.GetTypeFromProgID("D7ConnectionCacheServerSX.D7ConnectionCacheServerSX.1");
            if (null == connCacheType)
                throw new COMException("Progid not found: D7ConnectionCacheServerSX.D7ConnectionCacheServerSX.1");
            return (D7DCCXLib.ID7ConnectionCacheServer)Activator.CreateInstance(connCacheType);
        }
        #endregion

        
        // we need a single connection server per carrier
        public D7DCCXLib.ID7ConnectionCacheServer GetCache()
        {

            lock (this)
            {
                bool restart = false;
                if (null != cacheServer)
                {
                    try // to see if the connection is alive
                    {
                        D7DCCXLib.ID7ConnectionCacheServer3 cacheServer3 = cacheServer as D7DCCXLib.ID7ConnectionCacheServer3;
                        // The ping runs only if the object supports ID7ConnectionCacheServer3.
                        // Otherwise an existing server is reused without any check.
                        if (null != cacheServer3)
                            cacheServer3.Ping(null);
                    }
                    catch (COMException e)
                    {
                        //0x800706BA The RPC server is unavailable. 
                        if (unchecked((int)0x800706BA) == e.HResult)
                        {
                            // Clearing the reference makes the block below build a new server.
                            // restart records whether the lost one had been started, so the new
                            // one can be started too. Any other COM error propagates.
                            cacheServer = null; // we lost the connection - needs to be recreated
                            restart = serverStarted;
                            serverStarted = false;
                        }
                        else
                            throw;

                    }

                }
                if (null == cacheServer)
                {
                    // Example: with x64 true, Use32BitDDI false, UseConnectionCacheService true,
                    // UseInProcessCache false and UseServiceNotd7dccSXD false, the server is
                    // created from the fixed CLSID. With Use32BitDDI true, the SXD ProgID goes
                    // through CreateComObject.
                    if (x64)
                    {
                        if (Use32BitDDI)
                            cacheServer = CreateComObject<D7DCCXLib.D7ConnectionCacheServerX>("D7ConnectionCacheServerSXD.D7ConnectionCacheServerSXD.1");
                        else if (UseConnectionCacheService)
                        {
                            if (UseInProcessCache)
                                cacheServer = new D7DCCXLib.D7ConnectionCacheServerXClass();
                            else
                            {
                                if (UseServiceNotd7dccSXD)
                                    cacheServer = ZalviRo.Core.ActivatorUtilities.CreateInstance<D7DCCXLib.ID7ConnectionCacheServer>("D7ConnectionCacheServerSX.D7ConnectionCacheServerSX.1");
                                else
                                    cacheServer = ((D7DCCSXDLib.D7ConnectionCacheServerSXD)Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("EBD2415E-ABBE-11D3-888B-0000B45E9E36"))));
                            }
                        }
                        else
                            cacheServer = new D7DCCXLib.D7ConnectionCacheServerXClass();
                    }
                    else
                    {
                        if (UseConnectionCacheService)
                            cacheServer = CreateConnectionCacheService();


                        else
                            cacheServer = CreateComObject<D7DCCXLib.D7ConnectionCacheServerX>("D7ConnectionCacheServerX.D7ConnectionCacheServerX.1");
                    }

                }
                // restart is true only after a started server was lost above, so the replacement
                // resumes that state.
                if (restart)
                {
                    cacheServer.StartServer();
                    serverStarted = true;
                }
                return cacheServer;
            }
        }
        #endregion

        #region connection
        string configurationName, uid, pwd;
        /// <summary>
        /// Stores the configuration name and credentials in fields that every later getConnection
        /// reuses. Calling Execute first passes null values.
        /// </summary>
        public D7DCCXLib.IDdi GetConnection(string configurationName, string uid, string pwd)
        {
            lock (this)
            {
                this.configurationName = configurationName;
                this.uid = uid;
                this.pwd = pwd;
                return getConnection();
            }
        }
        #endregion

        internal static void staticctor() {
        }
        /// <summary>
        /// Runs before any instance exists, so synchObj is ready for startServerIfNeeded.
        /// </summary>
        static DdiDb() {
         synchObj = new Object();
staticctor();
}
        private ZalviRo.dordelix.InteropServices.AutoReleaseComObjects ar = new ZalviRo.dordelix.InteropServices.AutoReleaseComObjects();
		public DdiDb()
		{
            // Interlocked keeps the count correct when instances are created and disposed on
            // different threads.
            Interlocked.Increment(ref refCount);
        }

        #region IExecTarget Members
        public int ExecuteReader(string sCmd, out D7DCCXLib.IDdi I)
        {
            return Execute(sCmd, out I, CommandType.Text);
        }
        /// <summary>
        /// Example: "SELECT * FROM t" matches the case-insensitive "select " prefix, so FirstData
        /// runs and ret is forced to 1. "UPDATE t SET x=1" returns 1 or 0 from FirstData.
        /// ExecDirect mode returns I.ExecDirect's int.
        /// </summary>
        public int Execute(string sCmd, out D7DCCXLib.IDdi I, System.Data.CommandType cmdType = CommandType.Text)
        {
            // create a new connection to execute query
            int ret;
            lock (this)
            {
                I = getConnection();
                try
                {
                    
                    bool bUpdate = true;
                    bool bSelect = false;
                    // 0x40000000 equals no standard CommandType value, so the cast acts as an
                    // extra mode.
                    if (cmdType == (CommandType)DdiCommandType.ExecDirect)
                        bUpdate = false;
                    else if ((string.Compare(sCmd, 0, m_sSelectCmd, 0, m_sSelectCmd.Length, true) == 0) || sCmd.StartsWith("call ", true, CultureInfo.InvariantCulture))
                        bSelect = true;
                    if (bUpdate)
                    {
                        ret = I.FirstData(sCmd) ? 1 : 0;
                        if (bSelect)
                            ret = 1;
                    }
                    else
                        ret = I.ExecDirect(sCmd);


                }
                catch (Exception)
                {
                    if (null != I && Marshal.IsComObject(I))
                        Marshal.FinalReleaseComObject(I);
                    throw;

                }
            }
            return ret;
        }

        /// <summary>
        /// Same pattern as Execute, returning FirstTable's result for the mask.
        /// </summary>
        public int ExecuteTables(string mask, out D7DCCXLib.IDdi I)
        {
            // create a new connection to execute query
            lock (this)
            {
                I = getConnection();
                try
                {

                    return I.FirstTable(mask);


                }
                catch (Exception)
                {
                    if (null != I && Marshal.IsComObject(I))
                        Marshal.FinalReleaseComObject(I);
                    throw;

                }
            }
        }

        /// <summary>
        /// Same pattern, returning FirstColumn's result for the path.
        /// </summary>
        public int ExecuteColumns(string path, out D7DCCXLib.IDdi I)
        {
            // create a new connection to execute query
            lock (this)
            {
                I = getConnection();
                try
                {

                    return I.FirstColumn(path);


                }
                catch (Exception)
                {
                    if (null != I && Marshal.IsComObject(I))
                        Marshal.FinalReleaseComObject(I);
                    throw;

                }
            }
        }
        #endregion

        /// <summary>
        /// Forwards to Create32BitComObject.
        /// </summary>
        private TObj CreateComObject<TObj>(string id)
        {
            return Create32BitComObject<TObj>(id);
        }

        /// <summary>
        /// serverStarted is static, so only the first instance to reach this calls StartServer.
        /// Later instances skip it for their own cacheServer.
        /// </summary>
        private void startServerIfNeeded() {
            // start cache if not already running
            lock (synchObj)
            {
                if (!serverStarted)
                    StartServer();
            }
        }
        /// <summary>
        /// Sets PropInfoUseNet to 1 before reading. Any exception from the platform and DBMS reads,
        /// including an invalid cast when the VARIANT is not a boxed short, is caught and ignored.
        /// </summary>
        private void ReadSetSomeInfo(D7DCCXLib.IDdi I)
        {
            // try to set older serve compatibility here
            I.SetInfo(PropInfoUseNet, 1);
            object vari = I.GetInfo(PropInfoAppConfInfo, 0);
            DdiConnectionInfo = Unsafe.Helpers.BuildDdiConnectionInfoFromVariant(vari);
            try
            {
                int php = (short)I.GetInfo(PropInfoServerPlatform, 0);
            }
            catch (Exception) { }
            try
            {
                int type = (short)I.GetInfo(PropInfoDbmsType, 0);
            }
            catch (Exception) { }
        }

        private D7DCCXLib.IDdi getConnection()
        {
            // Direct path: creates the object from a fixed CLSID and connects with the stored
            // credentials. If the follow-up SetInfo or GetInfo fails, it disconnects before
            // rethrowing.
            if (DontUseConnectionCache)
            {
                D7DCCXLib.IDdi iddi = (DDIXLib.FreeDdiX)Activator.CreateInstance(System.Runtime.InteropServices.Marshal.GetTypeFromCLSID(new Guid("CF81A9B2-A464-11D6-8B1C-0050BA0D4458"))) as D7DCCXLib.IDdi;
                iddi.Connect(this.configurationName, this.uid, this.pwd);
                try
                {
                    iddi.SetInfo(PropInfoUseNet, 1);
                    int php = (short)iddi.GetInfo(PropInfoServerPlatform, 0);

                }
                catch (Exception)
                {
                    iddi.Disconnect();
                    throw;
                }
                return iddi;
            }
            startServerIfNeeded();
            D7DCCXLib.ID7ConnectionCacheServer2 cs = GetCache() as D7DCCXLib.ID7ConnectionCacheServer2;
            D7DCCXLib.D7ConnectionAdditionalParameters cap = cs.CreateAdditionalParameters(null);
            // Extra properties are set only when the parameters object supports
            // IGenericPropertiesStore and the current Windows identity is not anonymous. They send
            // the impersonated thread's process and thread IDs as strings.
            DDIXCOLLLib.IGenericPropertiesStore gps = cap as DDIXCOLLLib.IGenericPropertiesStore;
            if (gps != null)
            {

                System.Security.Principal.WindowsIdentity user = System.Security.Principal.WindowsIdentity.GetCurrent();
                if (user != null && !user.IsAnonymous)
                {
                    Core.Threading.Impersonation.ImpersonatedThread ImpersonatedThread = Core.Threading.Impersonation.ImpersonatedThreadsManager.Instance.GetImpersonatedThread(user);
                    gps["allowNTAuthModeAlways"] = true;
                    gps["ClientProcessId"] = ImpersonatedThread.ThreadProcessId.ToString();
                    gps["ClientThreadId"] = ImpersonatedThread.ThreadThreadId.ToString();
                }
            }
            // After this, ReadSetSomeInfo runs on the connection and overwrites DdiConnectionInfo.
            D7DCCXLib.D7ConnectionFromCacheServerX conn = cs.GetConnection(cap, 30000, this.configurationName, this.uid, this.pwd);
            ReadSetSomeInfo(conn);

            return conn;

        }

        /// <summary>
        /// data is indexed [row, column] and lines up with metaData by column index.
        /// </summary>
        public class DdiDbResultSet
        {
            public int recordsAffected;
            public struct MetaData
            {
                public string name;
                public Type type;
                public int maxSize;
            };
            public MetaData[] metaData;
            public object[,] data;
        }
        #region DdiCommand
        /// <summary>
        /// The trailing space matters: "select\t..." or "select*" does not match, so such commands
        /// return FirstData's result instead of the forced 1.
        /// </summary>
        const string m_sSelectCmd = "select ";
        const string m_sUpdateCmd = "update ";
        DdiDbResultSet m_resultset = null;

        /// <summary>
        /// Builds the shared set on first use and returns that same instance each time.
        /// </summary>
        private void _executeSelect(out DdiDbResultSet resultset)
        {
            if (null == m_resultset)
                _resultsetCreate();

            // only a demo code
            resultset = m_resultset;
        }
        /// <summary>
        /// Overwrites row 2, column 2 of the shared set (Jones's orderid, 2543 becomes 4199). The
        /// returned new set has recordsAffected 1 and null metaData and data.
        /// </summary>
        private void _executeUpdate(out DdiDbResultSet resultset)
        {
            if (null == m_resultset)
                _resultsetCreate();

            // only a demo code
            m_resultset.data[2, 2] = 4199;
            resultset = new DdiDbResultSet();
            resultset.recordsAffected = 1;
        }

        // just to have something to look at!
        private void _resultsetCreate()
        {
            // Columns and rows go in fixed positions, so the metaData and data arrays must be
            // allocated before the fill helpers run.
            m_resultset = new DdiDbResultSet();
            m_resultset.recordsAffected = 0;
            // (id int, name varchar(64), orderid int)
            m_resultset.metaData = new DdiDbResultSet.MetaData[3];
            _resultsetFillColumn(0, "id", typeof(System.Int32), 0);
            _resultsetFillColumn(1, "name", typeof(System.String), 64);
            _resultsetFillColumn(2, "orderid", typeof(System.Int32), 0);
            m_resultset.data = new object[5, 3];
            _resultsetFillRow(0, 1, "Biggs", 2001);
            _resultsetFillRow(1, 2, "Brown", 2121);
            _resultsetFillRow(2, 3, "Jones", 2543);
            _resultsetFillRow(3, 4, "Smith", 2772);
            _resultsetFillRow(4, 5, "Tyler", 3521);
        }
        /// <summary>
        /// nIdx must lie in 0..2, because metaData has three entries.
        /// </summary>
        private void _resultsetFillColumn(int nIdx, string name, Type type, int maxSize)
        {
            m_resultset.metaData[nIdx].name = name;
            m_resultset.metaData[nIdx].type = type;
            m_resultset.metaData[nIdx].maxSize = maxSize;
        }
        /// <summary>
        /// nIdx must lie in 0..4, and the column order is fixed as id, name, orderid.
        /// </summary>
        private void _resultsetFillRow(int nIdx, int id, string name, int orderid)
        {
            m_resultset.data[nIdx, 0] = id;
            m_resultset.data[nIdx, 1] = name;
            m_resultset.data[nIdx, 2] = orderid;
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Only the call that brings refCount to zero stops the server. Exceptions from StopServer
        /// are swallowed.
        /// </summary>
        public void Dispose()
        {
            int newValue = Interlocked.Decrement(ref refCount);
            if (newValue == 0)
            {
                // do some cleanups here, like we may have to stop cache server!
                try
                {
                    if (!DontUseConnectionCache)
                        StopServer();
                }
                catch { }
                // Cleared even if StopServer threw or was skipped, so the next startServerIfNeeded
                // calls StartServer again.
                DdiDb.serverStarted = false;
            }
            // there is nothing to Dispose here
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
