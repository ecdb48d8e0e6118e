/*
 * Writes rows into transactions named as Program.Transaction through a COM-visible class.
 * OpenDestinationTable must run first: it splits the name into _mi and _tx and reads the
 * transaction's single flag. It also takes the connection provider from the M3 provider,
 * unwrapping a caching layer if one is present, and builds _mapTransactionParametersToDataIndex
 * from the incoming field descriptions. WriteDestinationTable then uses that shared state for each
 * row. Configuration is loaded once, on the first GetTabularDataProviderConfiguration call, which
 * also sets or clears the level-1 entry of the base class's table filter map.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Data;


using ZalviRo.TabularData.Provider;
using ZalviRo.TabularData.Ddi.IDdi;
using ZalviRo.TabularData.Ddi;
using ZalviRo.TabularData.Caching.Provider;
using ZalviRo.TabularData.Metadata;
using ZalviRo.TabularData.Config;
using ZalviRo.TabularData;

using ZalviRo.Data.Ddi.Common;
using ZalviRo.Data;

using ZalviRo.M3.MI.TabularData.Provider;
using ZalviRo.M3.MI.TabularData.Provider.Metadata;
using ZalviRo.M3.MI.Client;
using ZalviRo.Data.Ddi.IDdi;
using DDIXLib;
using DDIXCOLLLib;

using ZalviRo.TabularData.OrmCache;

namespace ZalviRo.M3.MI.Client.Data.Ddi.IDdi
{
  /// <summary>
  /// data integration into M3 transactions
  /// </summary>
  [
  Guid("77905996-97a2-4f34-9945-0f5e75fe03cd"),
  ComVisible(true),
  ComDefaultInterface(typeof(DDIXLib.IDdi))
  ]
  public class DdiX : 
    ZalviRo.TabularData.Ddi.IDdi.DdiX<Config>,
    DDIXLib.IDdi, DDIXLib.IFcf
  {
    #region internal state

    /// <summary>
    /// program
    /// </summary>
    private string _mi;

    /// <summary>
    /// transaction
    /// </summary>
    private string _tx;

    /// <summary>
    /// single
    /// </summary>
    private bool _single;

    /// <summary>
    /// maps transaction parameters to the index of their field in the data
    /// </summary>
    private Dictionary<string, int> _mapTransactionParametersToDataIndex;

    /// <summary>
    /// rows
    /// </summary>
    private int _rowCount;

    /// <summary>
    /// the current connection provider
    /// </summary>
    private IConnectionProvider _connectionProvider;

    #endregion

    #region life cycle

    /// <summary>
    /// static constructor
    /// </summary>
    static DdiX()
    {
      Connection.StaticOnConnectionClosed += Connection_StaticOnConnectionClosed;
    }

    /// <summary>
    /// constructor
    /// </summary>
    public DdiX()
      : base()
    {
    }

    #endregion

    #region life cycle overrides

    /// <summary>
    /// handler
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    private static void Connection_StaticOnConnectionClosed(object sender, ConnectionEventArgs e)
    {
    }

    /// <summary>
    /// <see cref="ZalviRo.TabularData.Ddi.IDdi.DdiX&lt;Config&gt;.abortIntegration"/>
    /// </summary>
    protected override void abortIntegration()
    {
      // The base teardown runs first so the objects it drops are already unreachable when the full
      // collection below runs.
      base.abortIntegration();

      // MaxGeneration makes the collection cover every generation, so objects dropped during the
      // abort are reclaimed now rather than at the next automatic collection.
      System.GC.Collect(System.GC.MaxGeneration);
    }

    /// <summary>
    /// <see cref="ZalviRo.TabularData.Ddi.IDdi.DdiX&lt;Config&gt;.disconnect"/>
    /// </summary>
    protected override void disconnect()
    {
      base.disconnect();

      // Same full collection as after an abort, run once the base disconnect has released its
      // state.
      System.GC.Collect(System.GC.MaxGeneration);
    }

    #endregion

    #region provider integration

    /// <summary>
    /// <see cref="ZalviRo.TabularData.Ddi.IDdi.DdiX&lt;Config&gt;.GetProviderProvider"/>
    /// </summary>
    /// <returns></returns>
    protected override IProviderProvider GetProviderProvider()
    {
      // Dereferences _config directly, so it relies on GetTabularDataProviderConfiguration having
      // loaded the configuration first; a null _config would raise a NullReferenceException here.
      return
        new ProviderProvider
        {
          CachingFeatures = _config.CachingFeatures,
          DisableConnectionCache = _config.DisableConnectionCache,
          OrmCacheConfig = GetOrmCacheConfig()
        };
    }

    /// <summary>
    /// <see cref="ZalviRo.TabularData.Ddi.IDdi.DdiX&lt;Config&gt;.GetTabularDataProviderConfiguration"/>
    /// </summary>
    /// <param name="configurationName"></param>
    /// <returns></returns>
    protected override IConfiguration GetTabularDataProviderConfiguration(string configurationName)
    {
      // Loads only once: later calls return the cached ProviderConfiguration even when a different
      // configurationName is passed.
      if (null == _config)
      {
        _config = GetConfiguration(configurationName);

        // For example, a Filter value of "PRG1, PRG2" yields the list {PRG1, PRG2}. A value of "*"
        // or "**", a blank value, or any list containing such an item yields null.
        string[] filters = _config.ExtractFiltersFromTransactionFilter();

        if (null != filters)
      {
          _mapLevelToFilterForGetTables[1] = filters;
      }
        else
        {
          // A null list removes any level-1 filter left by an earlier configuration, so no stale
          // list is applied.
          _mapLevelToFilterForGetTables.Remove(1);
        }
      }

      return _config.ProviderConfiguration;
    }

    /// <summary>
    /// <see cref="ZalviRo.TabularData.Ddi.IDdi.DdiX&lt;Config&gt;.GetDdiID"/>
    /// </summary>
    /// <returns></returns>
    protected override DdiConnectionInfos.DdiIds GetDdiID()
    {
      return DdiConnectionInfos.DdiIds.ddiM3;
    }

    /// <summary>
    /// Gets this dll's base name for finding out the functions inside (without the extension).
    /// </summary>
    /// <returns></returns>
    protected override string getSourceFunctionsBaseFileName()
    {
      return "FctM3";
    }

    /// <summary>
    /// returns the programmatic identifier of the configuration user interface.
    /// </summary>
    /// <returns></returns>
    protected override string GetConfigProgID()
    {
      return "ZalviRo.M3.MI.Client.Data.Ddi.IDdi.UI.DdiConfigurationX";
    }

    #endregion

    #region mi integration

    /// <summary>
    /// checks the destination table, given as Program.Transaction
    /// </summary>
    /// <param name="TableName"></param>
    /// <returns></returns>
    public short CheckDestinationTable(string TableName)
    {
      // Empty entries are dropped, so "PRG..TRX" still gives two parts, while "PRG.TRX.X" gives
      // three and is rejected.
      string[] parts = TableName.Split(new char[1]{ '.'}, StringSplitOptions.RemoveEmptyEntries);

      if (2 != parts.Length)
      {
        throw new Exception("Invalid path [" + TableName + "]. Expecting Program.Transaction");
      }

      parts = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(parts);

      // The results of these three lookups are discarded; they run for their effects, and any
      // exception they raise for the path propagates out before the value is returned.
      getTables(parts[0]);

      getColumns(TableName);

      getColumns(TableName + ".parameters");

      // Returns 3 (bits 0 and 1 set) after every successful check, whatever table was named.
      return 0x3;
    }

    /// <summary>
    /// closes the destination table
    /// </summary>
    /// <param name="bAttemptRollback"></param>
    public void CloseDestinationTable(bool bAttemptRollback)
    {
    }

    /// <summary>
    /// releases the connection provider
    /// </summary>
    public void Free()
    {
      // After this call, WriteDestinationTable can no longer reach a connection; the resulting
      // exception is reported as a "Problem at line" error.
      _connectionProvider = null;
    }

    /// <summary>
    /// opens the destination table, given as Program.Transaction
    /// </summary>
    /// <param name="Mode"></param>
    /// <param name="Name"></param>
    /// <param name="Desc"></param>
    /// <param name="Fields"></param>
    /// <param name="Users"></param>
    public void OpenDestinationTable(short Mode, string Name, string Desc, Object Fields, Object Users)
    {
      // Collects every generation before opening, so objects left from a previous table are
      // reclaimed first.
      System.GC.Collect(System.GC.MaxGeneration);

      // Resets the counter so error messages number rows from 1 again for each opened table.
      _rowCount = 0;

      string[] parts = Name.Split(new char[1] { '.' }, StringSplitOptions.RemoveEmptyEntries);

      if (2 != parts.Length)
      {
        throw new Exception("Invalid path [" + Name + "]. Expecting Program.Transaction");
      }

      parts = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(parts);
      // _mi and _tx are kept for WriteDestinationTable, which opens its connection by program and
      // accesses the transaction by name.
      _mi = parts[0];
      _tx = parts[1];

      string program = parts[0];

      // Looks up the entity with the full, unsplit Name.
      ITransactionEntity transaction =
        _tabularDataProvider.EntitiesProvider.FromPath(Name) as ITransactionEntity;

      _single = transaction.Single;

      IM3Provider provider;
      if (_tabularDataProvider is ICachingProvider)
      {
        // A caching provider wraps the M3 provider, and only the underlying provider exposes
        // ConnectionProvider.
        provider = (_tabularDataProvider as ICachingProvider).UnderlyingProvider as IM3Provider;
      }
      else
      {
        provider = _tabularDataProvider as IM3Provider;
      }

      // Every later write gets its connections from this provider until Free clears it.
      _connectionProvider = provider.ConnectionProvider;

      // we want actual creation of the connection
      // RAII
      using (_connectionProvider.GetConnection(program, false))
      {
      }

      // A fresh map for each open, so parameters of a previously opened transaction cannot leak
      // into this one.
      _mapTransactionParametersToDataIndex =
          new Dictionary<string, int>();

      DataTable columns = getColumns(Name + ".parameters");
      foreach (DataRow data in columns.Rows)
      {
        // Strips '"' delimiters from the name column in place, so these names compare equal to
        // field names stripped the same way below.
        data[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_name] = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(data[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_name].ToString(), '"');
      }

      HashSet<string> set = new HashSet<string>(
        columns.
        AsEnumerable().
        Select(data => data[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_name].ToString()));

      // Fields must arrive as an object array; the position of each element is the index into each
      // row's data in WriteDestinationTable.
      IDdiOneFieldDescription[] fields =
        (Fields as Object[]).
        Select(data => data as IDdiOneFieldDescription).
        ToArray();

      // Example: fields "A", "\"B\"" and "Z" with parameters {A, B} give the map A→0 and B→1, and
      // Z is ignored. If a name appears twice, the later index wins.
      for (int i = 0; i < fields.Length; i++)
      {
        string parameter = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(fields[i].Name, '"');

        if (set.Contains(parameter))
        {
          _mapTransactionParametersToDataIndex[parameter] = i;
        }
      }
    }

    /// <summary>
    /// writes one row into the destination transaction
    /// </summary>
    /// <param name="data"></param>
    public void WriteDestinationTable(object data)
    {
      _rowCount++;

      try
      {
        // Each row must be a string array indexed the same way as the Fields array given at open
        // time.
        string[] fields = data as string[];

        // RAII
        using (IConnection connection = _connectionProvider.GetConnection(_mi, false))
        {
          connection.SetLstMaxRec(1);

        // Only values that are neither null nor a DDI null string are added; a parameter that
        // fails this test is omitted entirely rather than sent empty.
        Dictionary<string, string> transactionParameters =
          new Dictionary<string, string>();

        foreach (KeyValuePair<string, int> kvp in _mapTransactionParametersToDataIndex)
        {
          string parameter = kvp.Key;
          int index = kvp.Value;

          string value = fields[index];

          if (null != value && !ZalviRo.Data.Ddi.Common.Helper.IsDdiNullString(value))
          {
            transactionParameters[parameter] = value;
          }
          }

        try
        {
          // _single and _tx were fixed by OpenDestinationTable; only the parameter values change
          // from row to row.
          connection.Access(_single, _tx, transactionParameters);
        }
          catch (M3MIException exc)
        {
          // Only the already_logged_in kind is retried, and only once; any other kind, or a second
          // failure, propagates to the outer handler.
          if (M3MIExceptionKind.already_logged_in != exc.Type)
          {
            throw;
          }

          connection.Access(_single, _tx, transactionParameters);              
        }

        int n = 0;
        // Repeats Access(null, null) while More() reports further results, so every pending record
        // is consumed before the connection is disposed.
        while (connection.More())
        {
          connection.Access(null, null);
          n++;
        }
        }        
      }
      catch (Exception exc)
      {
        string message = exc.Message;

        message = "Problem at line " + _rowCount + ": " + message;

        // The new plain Exception carries only the message, so callers cannot catch the original
        // exception type from here.
        throw new Exception(message);
      }
    }

    #endregion
  }
}
