/*
 * Contracts for running extraction per SQL level: Execute takes an IExtractData, which turns one
 * table's OneTableData into a reusable data reader, plus the per-level map and an extra object.
 * The delegates describe callbacks for one produced table or for a set of tables.
 */
using ZalviRo.Data.Reader.Reusable;
using ZalviRo.D7Sql.Arguments.Parameters;

namespace ZalviRo.D7Sql.Arguments.Execute
{
   public interface IExecute
   {
      OnDataTableEvent DataTableEvent { get; set; }

      /// <summary>
      /// The map parameter is the Parameters-namespace interface, not the same-named one declared
      /// below in this namespace.
      /// </summary>
      void Execute(IExtractData extractData, ZalviRo.D7Sql.Arguments.Parameters.IMapLevelInSqlToTablesFieldsAndCriterias mapLevel2FieldsAndCriterias, object extra);
   }

   public delegate void OnDataSetEvent(DataReaderSet ds, string levelInSql, ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias tablesFieldsAndCriterias, System.Collections.Generic.IDictionary<string, IReusableDataReader> mapTableAliasInFieldsAndCriterias2GeneratedDataTable, object extra);
   public delegate void OnDataTableEvent(ZalviRo.Data.Reader.Reusable.IReusableDataReader dt, string levelInSql, ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias.OneTableData tableData, object extra);

   public interface IExtractData
   {
      #region Methods

      ZalviRo.Data.Reader.Reusable.IReusableDataReader Execute(ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias.OneTableData oneTableData);

      #endregion
   }

   /// <summary>
   /// Same dictionary shape as the Parameters interface, but its lookup also takes a
   /// TablesFieldsAndCriterias.
   /// </summary>
   public interface IMapLevelInSqlToTablesFieldsAndCriterias : System.Collections.Generic.IDictionary<string, TablesFieldsAndCriterias>
   {
      TablesFieldsAndCriterias GetTablesFieldsAndCriterias(string levelInSQl, ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias tablesFieldsAndCriterias);
   }
}
