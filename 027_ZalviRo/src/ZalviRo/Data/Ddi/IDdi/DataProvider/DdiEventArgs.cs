namespace ZalviRo.Data.Ddi.IDdi.DataProvider
{
  using System;

  /// <summary>
  /// SqlUpdatedEventArgs
  /// </summary>
  public class SqlUpdatedEventArgs : EventArgs
  {
    /// <summary>
    /// Event data carrying a SQL statement before and after it was changed.
    /// </summary>
    public string originalSql { get; set; }
    public string newSql { get; set; }
  }

  /// <summary>
  /// OnSqlUpdated
  /// </summary>
  /// <param name="args"></param>
  public delegate void OnSqlUpdated(SqlUpdatedEventArgs args);
}
