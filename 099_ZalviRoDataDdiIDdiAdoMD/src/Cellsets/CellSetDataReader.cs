/*
 * Exposes a multidimensional CellSet as a forward-only tabular reader. The constructor picks how
 * cell values are turned into text, builds a schema with one NVarChar column per row-side
 * hierarchy and one per column-axis tuple, and then asks BrowseAxes for a lazy sequence of rows.
 * Each Read advances that sequence. Each row holds the row-header members first, followed by the
 * cells, in the same order as the schema columns.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Data.Ddi.IDdi.AdoMD.Cellsets;
using ZalviRo.Data.Reader;
using gottis = ZalviRo.dordelix.Misc;
using global::Microsoft.AnalysisServices.AdomdClient;
using System.Data;
using System.Globalization;

namespace ZalviRo.Data.Ddi.IDdi.AdoMD.Cellsets
{
  /// <summary>
  /// DbDataReader for a Multidimensional CellSet
  /// </summary>
  class CellSetDataReader : DbDataReaderBase
  {
    global::Microsoft.AnalysisServices.AdomdClient.CellSet cs;
    SchemaTable schemaTable;
    /// <summary>
    /// Chosen once per cell set, so every cell in a reader is read the same way: either formatted
    /// text or the raw value as a string.
    /// </summary>
    Func<Cell, string> getData;
    BrowseAxes flattener;
    IEnumerable<BrowseAxes.OneRow> enumerable;
    IEnumerator<BrowseAxes.OneRow> enumerator;

    public CellSetDataReader(CellSet cs)
    {
      this.cs = cs;

      if (hasFormattedValues(cs))
        getData = cell => cell.FormattedValue;
      else
        getData = cell => cell.Value?.ToString();

      buildSchemaTable();

      // AsEnumerable2 is an iterator, so no axis is walked until the first Read calls MoveNext.
      // Until then, Current is not a row and doGetData must not be used.
      flattener = new BrowseAxes(cs);
      enumerable = flattener.AsEnumerable2();
      enumerator = enumerable.GetEnumerator();
    }

    /// <summary>
    /// Every column gets the same shape: nullable NVarChar with a size of 255, whatever the cell
    /// data actually holds.
    /// </summary>
    private void addColumn(string colName, int ordinal)
    {
      var stc = schemaTable.SchemaTableColumns;
      var sqlType = System.Data.SqlDbType.NVarChar;
      var providerSpecificDataType = ZalviRo.dordelix.Misc.Converter.SqlDbTypeToSqlType(sqlType);
      var netDataType = ZalviRo.dordelix.Misc.Converter.SqlTypeToSystemType(providerSpecificDataType);
      var allowNull = true;
      var columnSize = 255;

      bool isStringType =
          sqlType == SqlDbType.VarChar |
          sqlType == SqlDbType.NVarChar |
          sqlType == SqlDbType.Char |
          sqlType == SqlDbType.NChar;

      bool isNumberType =
          sqlType == SqlDbType.BigInt |
          sqlType == SqlDbType.Decimal |
          sqlType == SqlDbType.Int |
          sqlType == SqlDbType.Real |
          sqlType == SqlDbType.SmallInt |
          sqlType == SqlDbType.SmallMoney |
          sqlType == SqlDbType.TinyInt |
          sqlType == SqlDbType.Float;
      bool isDoubleType =
                  sqlType == SqlDbType.Float |
                  sqlType == SqlDbType.Real |
                  sqlType == SqlDbType.SmallMoney;

      bool isDateTimeType =
          sqlType == SqlDbType.DateTime | sqlType == SqlDbType.Date |
          sqlType == SqlDbType.Time | sqlType == SqlDbType.DateTime2 |
          sqlType == SqlDbType.SmallDateTime;

      var row = schemaTable.NewRow();
      row[stc.ColumnName] = colName;
      row[stc.ColumnOrdinal] = ordinal;
      row[stc.ColumnSize] = columnSize;
      row[stc.DotNetType] = netDataType;
      row[stc.DataType] = netDataType;
      row[stc.ProviderSpecificDataType] = providerSpecificDataType;
      // The provider type slots receive the .NET type derived from NVarChar, not a SqlDbType
      // value.
      var nonVersionedProviderType_Type = netDataType;
      row[stc.NonVersionedProviderType] = nonVersionedProviderType_Type;
      row[stc.ProviderType] = nonVersionedProviderType_Type;
      row[stc.DataTypeName] = netDataType.ToString();
      row[stc.NumericPrecision] = 255;
      row[stc.NumericScale] = 0;
      row[stc.AllowDBNull] = allowNull;
      row[stc.IsLong] = false;
      row[stc.IsUnique] = false;
      row[stc.IsRowVersion] = false;
      row[stc.IsReadOnly] = false;
      row[stc.IsColumnSet] = false;
      row[stc.BaseColumnName] = colName;
      schemaTable.Rows.Add(row);
      // Marks the added row as unchanged, so the schema table reports no pending edits.
      row.AcceptChanges();
    }

    void buildSchemaTable()
    {
      schemaTable = new SchemaTable { Locale = CultureInfo.InvariantCulture };

      var boolColumns = new List<bool>();
      var columns = schemaTable.Columns;
      int ordinal = 0;

      // we go backward because the row hierarchy is first.
      for (int z = cs.Axes.Count - 1; z > 0; z--)
      {
        var hierarchies = cs.Axes[z].Set.Hierarchies;
        foreach (Hierarchy h in hierarchies)
        {
          string s = h.Caption;
          addColumn(s, ordinal++);
        }
      }

      // Each tuple on axis 0 becomes one column, named only after its first member's caption.
      foreach (global::Microsoft.AnalysisServices.AdomdClient.Tuple t in cs.Axes[0].Set.Tuples)
      {
        string s = t.Members[0].Caption;
        addColumn(s, ordinal++);
      }
    }

    bool hasFormattedValues(global::Microsoft.AnalysisServices.AdomdClient.CellSet cs)
    {
      bool has = false;
      // Formatted values are used only when the cell set lists a FORMATTED_VALUE cell property.
      // The search stops at the first match.
      foreach (global::Microsoft.AnalysisServices.AdomdClient.OlapInfoProperty property in cs.OlapInfo.CellInfo.CellProperties)
      {
        /*  See [MC-OLEDBMDAPI]
            https://msdn.microsoft.com/en-us/library/dd926018.aspx
            https://technet.microsoft.com/en-us/library/ms145526(v=sql.105).aspx#olap_specific_properties:_not_for_use_with_olap_mining_models

            FORMATTED_VALUE Indicates the predefined string representation of the cell value, taking the format 
                            into account. The FORMATTED_VALUE property is extremely useful for front-end scenarios 
                            because it provides a user-ready string value that allows valid formatting of pure 
                            numeric values or a blank value if the value was empty.

            VALUE Indicates the value of the cell. Most commonly, the VALUE property returns a variant. 
                  If the client does not support variants, consumers request a specific data type.

         */
        if (property.Name == "FORMATTED_VALUE")
        {
          has = true;
          break;
        }
      }
      return has;
    }

    #region DbDataReader

    protected override DataTable doGetSchemaTable()
    {
      return schemaTable;
    }

    /// <summary>
    /// Ordinals below the header count return member captions; the rest are shifted into the cell
    /// list. For example, with 2 members, i = 3 reads Cells[1].
    /// </summary>
    protected override object doGetData(int i)
    {
      if (i < enumerator.Current.Members.Count)
      {
        return enumerator.Current.Members[i].Caption;
      }
      return getData(enumerator.Current.Cells[i - enumerator.Current.Members.Count]);
    }

    /// <summary>
    /// Advances the BrowseAxes row sequence and returns false once it is exhausted.
    /// </summary>
    public override bool Read()
    {
      return enumerator.MoveNext();
    }

    #endregion
  }
}
