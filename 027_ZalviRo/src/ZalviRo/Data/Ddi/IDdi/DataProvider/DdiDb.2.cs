/*
 * Manages DDI connections, either from a COM connection-cache server or as a standalone DDI
 * object, and runs commands on them. GetConnection must run first, since it stores the
 * configuration name and credentials that every later Execute, ExecuteTables and ExecuteColumns
 * call uses to open a fresh connection through getConnection. On the cache path, GetCache pings
 * the existing server proxy, replaces it if the RPC server has gone, and restarts the replacement
 * if the lost one had been started. The started flag and an instance counter are static and shared
 * by all instances, so only the last Dispose stops the server. Public methods lock the instance
 * while they work.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Threading;
using D7DCCXLib;
using VelreRixexLib;
using ZalviRo.Data.Ddi.Unsafe;
using System.Reflection.Emit;
using System.CodeDom.Compiler;
using System.Runtime.Versioning;
using ZalviRo.ggotools.Environment;
using ZalviRo.ggotools.InteropServices;

namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
  //=============================================================================
  //
  //  class DdiDb
  //
  //=============================================================================
  internal class DdiDb : IDisposable
  {
    //-------------------------------------------------------------
    VelreRixXO velreRixex;
    /// <summary>
    /// Server proxy reused across calls; GetCache sets it to null when a ping reports the RPC
    /// server unavailable, and then creates a replacement.
    /// </summary>
    ID7ConnectionCacheServer cacheServer;
    static object synchObj = new object();
    /// <summary>
    /// Static, so shared by every DdiDb instance: serverStarted records whether the cache server
    /// was started, and refCount counts live instances so that only the last Dispose stops the
    /// server.
    /// </summary>
    static bool serverStarted = false;
    static int refCount = 0;
    /// <summary>
    /// Evaluated once per process when the type is initialized, and used by GetCache to pick a
    /// server class.
    /// </summary>
    static bool x64 = ZalviRo.ggotools.Environment.Helper.IsRunningIn64BitMode();
    /// <summary>
    /// Set only by GetConnection and read by every later getConnection call, so commands reconnect
    /// with these values.
    /// </summary>
    string configurationName;
    string uid;
    string pwd;
    const string m_sSelectCmd = "select ";
    const string m_sUpdateCmd = "update ";
    DdiDbResultSet m_resultset;

    /// <summary>
    /// Selects the service-hosted cache server in GetCache; when set, StopServer leaves that server
    /// running.
    /// </summary>
    internal bool UseConnectionCacheService { get; set; }
    internal bool Use32BitDDI { get; set; }
    /// <summary>
    /// When set, getConnection creates and connects a standalone DDI object on each call, bypassing
    /// the cache server, and Dispose skips StopServer.
    /// </summary>
    internal bool DontUseConnectionCache { get; set; }

    //-------------------------------------------------------------
    public void StartServer()
    {
      lock (this)
      {
        GetCache().StartServer();
        serverStarted = true;
      }
    }

    //---
    public void StopServer()
    {
      lock (this)
      {
        // A service-hosted cache is not stopped; only serverStarted is cleared, so the next
        // startServerIfNeeded calls StartServer again.
        if (!UseConnectionCacheService)
        {
          GetCache().StopServer();
        }

        serverStarted = false;
      }
    }

    ID7ConnectionCacheServer CreateConnectionCacheService()
    {
      Type type = System.Type.GetTypeFromProgID(
        "D7ConnectionCacheServerSX.D7ConnectionCacheServerSX.1");
      if (type == null)
      {
        // Thrown when the ProgID is not registered, because Activator cannot create an instance
        // from a null type.
        throw new COMException("Progid not found: D7ConnectionCacheServerSX.D7ConnectionCacheServerSX.1");
      }
      return (ID7ConnectionCacheServer)Activator.CreateInstance(type);
    }

    //---
    public ID7ConnectionCacheServer GetCache()
    {
      lock (this)
      {
        //Ping
        bool restart = false;
        // The ping runs only for proxies that implement ID7ConnectionCacheServer3; other proxies
        // are kept without a check.
        if (cacheServer != null)
        {
          try
          {
            ID7ConnectionCacheServer3 t3 = cacheServer as ID7ConnectionCacheServer3;
            if (t3 != null)
            {
              t3.Ping(null);
            }
          }
          catch (COMException ex)
          {
            // The RPC server is unavailable.
            // - See http://msdn.microsoft.com/en-us/library/cc231378.aspx
            if (0x800706BA == (uint)ex.HResult)
            {
              cacheServer = null;
              // The replacement must be started like the lost server was, so the old started state
              // is carried over before it is cleared; any other COM error is rethrown at 126.
              restart = serverStarted;
              serverStarted = false;
            }
            else
            {
              throw;
            }
          }
        }

        //Create a connection to the ddi Cache_Server
        if (cacheServer == null)
        {
          // Picks the server by process bitness and flags: in 64-bit mode, a 32-bit server, the
          // service by CLSID, or an in-process class; in 32-bit mode, the service by ProgID or the
          // X server by ProgID.
          if (x64)
          {
            if (Use32BitDDI)
            {
              cacheServer = this.CreateComObject<D7ConnectionCacheServerX>
                ("D7ConnectionCacheServerSXD.D7ConnectionCacheServerSXD.1");
            }
            else
            {
              if (UseConnectionCacheService)
              {
                cacheServer = (ID7ConnectionCacheServer)(D7DCCSXDLib.D7ConnectionCacheServerSXD)Activator.CreateInstance(
                  Marshal.GetTypeFromCLSID(new Guid("EBD2415E-ABBE-11D3-888B-0000B45E9E36")));
              }
              else
              {
                cacheServer = new D7ConnectionCacheServerXClass();
              }
            }
          }
          else // 32 Bit OS
          {
            if (UseConnectionCacheService)
            {
              cacheServer = CreateConnectionCacheService();
            }
            else
            {
              cacheServer = this.CreateComObject<D7ConnectionCacheServerX>
                ("D7ConnectionCacheServerX.D7ConnectionCacheServerX.1");
            }
          }
        }
        if (restart)
        {
          // The new server is started, as the lost one was, before a connection is asked of it.
          cacheServer.StartServer();
          serverStarted = true;
        }
        return cacheServer;
      }
    }

    //---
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
    //-------------------------------------------------------------
    AutoReleaseComObjects ar = new AutoReleaseComObjects();
    public DdiDb()
    {
      // Counts live instances across the whole process; Dispose decrements it and stops the server
      // when the count reaches zero.
      Interlocked.Increment(ref refCount);
    }

    //-------------------------------------------------------------
    public int ExecuteReader(string sCmd, out D7DCCXLib.IDdi I)
    {
      return Execute(sCmd, out I);
    }

    //-------------------------------------------------------------
    public int Execute(string sCmd, out D7DCCXLib.IDdi I, CommandType cmdType = CommandType.Text)
    {
      int retVal = 0;

      lock (this)
      {
        // Each call opens a new connection and hands it back through I, so the caller reads
        // results from that connection.
        I = getConnection();

        // ExecDirect, cast to CommandType, routes the text to ExecDirect and returns its count.
        // For any other type, FirstData runs, and text starting with "select " or "call " (any
        // case) forces the result to 1. Example: "SELECT * FROM t" with no rows gives 1, while
        // "update t set a=1" gives 1 or 0 from FirstData.
        bool useFirstData = true;
        bool isSelect = false;
        if (cmdType == (CommandType)DdiCommandType.ExecDirect)
        {
          useFirstData = false;
        }
        else if (String.Compare(sCmd, 0, m_sSelectCmd, 0, m_sSelectCmd.Length, true) == 0 ||
          sCmd.StartsWith("call ", StringComparison.InvariantCultureIgnoreCase))  // Native function call
        {
          isSelect = true;
        }

        if (useFirstData)
        {
          retVal = (I.FirstData(sCmd)) ? 1 : 0;
          if (isSelect)
          {
            retVal = 1;
          }
        }
        else
        {
          retVal = I.ExecDirect(sCmd);
        }
      }
      return retVal;
    }

    //---
    public int ExecuteTables(string mask, out D7DCCXLib.IDdi I)
    {
      lock (this)
      {
        I = getConnection();
        // Returns the FirstTable result for the mask; the caller keeps iterating on I.
        return I.FirstTable(mask);
      }
    }

    //---
    public int ExecuteColumns(string path, out D7DCCXLib.IDdi I)
    {
      lock (this)
      {
        I = getConnection();
        return I.FirstColumn(path);
      }
    }

    //********************************************************************
    //  Private methods.
    //********************************************************************
    private TObj Create32BitComObject<TObj>(string id)
    {
      throw new NotImplementedException($"Create32BitComObject<{nameof(TObj)}>()");
    }

    //---
    private TObj CreateComObject<TObj>(string id)
    {
      return Create32BitComObject<TObj>(id);
    }

    //-------------------------------------------------------------
    private void startServerIfNeeded()
    {
      // The static synchObj makes the check and set of the shared serverStarted flag happen one
      // instance at a time; StartServer then also locks this instance.
      lock (synchObj)
      {
        if (!serverStarted)
        {
          StartServer();
        }
      }
    }

    //---
    private void ReadSetSomeInfo(D7DCCXLib.IDdi I)
    {
      // Sets info 31000 and passes info 30000 to the connection-info builder. The two later reads
      // discard both their value and any exception they throw.
      I.SetInfo((short)31000, 1);
      Helpers.BuildDdiConnectionInfoFromVariant(I.GetInfo((short)30000, (uint)0));

      try
      {
        short x = (short) I.GetInfo((short)18, 0);
      }
      catch (Exception)
      {
      }

      try
      {
        short x = (short) I.GetInfo((short)21, 0);
      }
      catch (Exception)
      {
      }
    }

    //---
    private D7DCCXLib.IDdi getConnection()
    {
      // Standalone path: the object is created by CLSID and connected with the stored credentials.
      // If the follow-up SetInfo or GetInfo throws, the object is disconnected before the
      // exception propagates, so no connected object is left behind.
      if (DontUseConnectionCache)
      {
        D7DCCXLib.IDdi connection = (DDIXLib.FreeDdiX)Activator.CreateInstance(
          Marshal.GetTypeFromCLSID(new Guid("CF81A9B2-A464-11D6-8B1C-0050BA0D4458"))) as D7DCCXLib.IDdi;
        connection.Connect(configurationName, uid, pwd);
        try
        {
          connection.SetInfo((short)31000, 1);
          short x = (short)connection.GetInfo((short)18, (uint)(0));
        }
        catch (Exception)
        {
          connection.Disconnect();
          throw;
        }
        return connection;
      }
      else
      {
        // Cache path: starts the shared server if needed, gets it through GetCache (which may
        // replace it), turns on allowNTAuthModeAlways when the server exposes a property store,
        // then requests a connection with the stored credentials.
        startServerIfNeeded();

        ID7ConnectionCacheServer cache = GetCache();

        DDIXCOLLLib.IGenericPropertiesStore gps = cache as DDIXCOLLLib.IGenericPropertiesStore;
        if (gps != null)
        {
          gps["allowNTAuthModeAlways"] = true;
        }
        D7ConnectionFromCacheServerX connection = cache.GetConnection(30000, configurationName, uid, pwd);

        ReadSetSomeInfo(connection);

        return connection;
      }
    }

    //-------------------------------------------------------------
    private void _executeSelect(out DdiDbResultSet resultset)
    {
      // build information for statically "./DataAdapter1.tab"
      if (m_resultset == null)
      {
        // Built once; later calls return the same instance, including any changes made to it.
        _resultsetCreate();
      }

      resultset = m_resultset;
    }

    //-------------------------------------------------------------
    private void _executeUpdate(out DdiDbResultSet resultset)
    {
      // build information for statically "./DataAdapter1.tab"
      if (m_resultset == null)
      {
        _resultsetCreate();
      }

      // provoke a DBConcurrencyException for a certain row
      // in order to test the event RowUpdated()
      m_resultset.data[2, 2] = 4199;

      // The returned set carries only recordsAffected = 1. The edit above changes the cached set,
      // so later _executeSelect results show orderid 4199 for row 2 ("Jones").
      resultset = new DdiDbResultSet();
      resultset.recordsAffected = 1;
    }

    //-------------------------------------------------------------
    private void _resultsetCreate()
    {
      // Fixed table with 3 columns (id, name, orderid) and 5 rows; the fill helpers index into
      // metaData[3] and data[5,3], so the sizes must match those calls.
      m_resultset = new DdiDbResultSet();

      m_resultset.recordsAffected = 0;

      m_resultset.metaData = new DdiDbResultSet.MetaData[3];
      _resultsetFillColumn(0, "id", typeof(int), 0);
      _resultsetFillColumn(1, "name", typeof(string), 64);
      _resultsetFillColumn(2, "orderid", typeof(int), 0);

      m_resultset.data = new object[5, 3];
      _resultsetFillRow(0, 1, "Biggs", 2001);
      _resultsetFillRow(1, 2, "Brown", 2121);
      _resultsetFillRow(2, 3, "Jones", 2543);
      _resultsetFillRow(3, 4, "Smith", 2772);
      _resultsetFillRow(4, 5, "Tyler", 3521);
    }

    //---
    private void _resultsetFillColumn
      (int nIdx, string name, Type type, int maxSize)
    {
      // MetaData is a struct, so each field is written directly in the array element; copying the
      // element to a local first would leave the array unchanged.
      m_resultset.metaData[nIdx].name = name;
      m_resultset.metaData[nIdx].type = type;
      m_resultset.metaData[nIdx].maxSize = maxSize;
    }

    //---
    private void _resultsetFillRow(int nIdx, int id, string name, int orderid)
    {
      m_resultset.data[nIdx, 0] = id;
      m_resultset.data[nIdx, 1] = name;
      m_resultset.data[nIdx, 2] = orderid;
    }

    //---
    public void Dispose()
    {
      // Only the instance that brings the shared count to zero stops the server. Errors from
      // StopServer are swallowed so disposal still completes.
      int _refCount = Interlocked.Decrement(ref refCount);
      if (_refCount == 0)
      {
        try
        {
          if (!DontUseConnectionCache)
          {
            StopServer();
          }
        }
        catch
        {
        }
        // Cleared even when StopServer threw, so the next instance starts the server again.
        serverStarted = false;
      }

      GC.SuppressFinalize(this);
    }

    //=============================================================================
    //  class DdiDbResultSet
    //=============================================================================
    public class DdiDbResultSet
    {
      /// <summary>
      /// data is indexed [row, column], and its columns match metaData by position.
      /// </summary>
      public int recordsAffected;
      public MetaData[] metaData;
      public object[,] data;

      public struct MetaData
      {
        public string name;
        public Type type;
        public int maxSize;
      }
    }
  }
}
