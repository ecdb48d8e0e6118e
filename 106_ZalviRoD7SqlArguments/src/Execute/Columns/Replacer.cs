/*
 * Rewrites a SQL cell tree using the per-level field-name maps gathered during execution. The
 * constructor flattens the execution map once, and each Browse call passes the result of
 * CreateCopy on the input cell to a SqlBrowser built on that flattened map.
 */
using ZalviRo.SqlCells;

using ZalviRo.SqlCells.Wrapper;



namespace ZalviRo.D7Sql.Arguments.Execute.Columns
	{
	/// <summary>
	/// Replaces paths used to build statements updated by <see cref="ZalviRo.D7Sql.Arguments.Parameters.Columns.Extract.SqlColumnsAndFunctions"/> 
	/// </summary>
	public class Replacer
		{
		MapLevelToMapAlias2MapSelectedFieldToActualFieldName mapLevelToMapAlias2MapSelectedFieldToActualFieldName;

		public Replacer(IMapLevelInSqlToTablesFieldsAndCriterias map)
			{
			mapLevelToMapAlias2MapSelectedFieldToActualFieldName = MapLevelToMapAlias2MapSelectedFieldToActualFieldName.FromMapLevelInSqlToTablesFieldsAndCriterias (map);
			}
		

		public CellHolder Browse(CellHolder cell)
			{
			CellHolder newCell = cell.CreateCopy();
			// A new browser is created for each call, so no browsing state carries over from one
			// Browse to the next.
			SqlBrowser browser = new SqlBrowser(mapLevelToMapAlias2MapSelectedFieldToActualFieldName);
			newCell = browser.Browse(newCell);
			return newCell;
			}
		}
	}
