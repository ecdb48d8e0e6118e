/*
 * Turns a query whose source tables an Executor has already exported into SQL for the staging
 * database, and frees those exported tables on disposal. GetFinalSql rewrites the cell tree in two
 * passes. The first pass replaces query levels with the tables, fields and criteria the executor
 * mapped. The second replaces table paths with staged-table paths under the staging prefix. The
 * rewritten text is then translated through the connection's DDI. Dispose hands each temp-table
 * holder of the executor its Dispose, once.
 */
using System.Collections.Generic;
using ZalviRo.Data;
using ZalviRo.Data.Ddi.SqlServer;
using ZalviRo.D7Sql.Arguments;
using ZalviRo.D7Sql.Arguments.Execute;
using ZalviRo.D7Sql.Arguments.Execute.Columns;
using ZalviRo.D7Sql.Arguments.Execute.Export;
using ZalviRo.D7Sql.Arguments.Paths;
using ZalviRo.D7Sql.Wrapper;
using ZalviRo.SqlCells.Wrapper;
using ZalviRo.TabularData.Sql.Infrastructure;
using Executor = ZalviRo.D7Sql.Arguments.Execute.Export.Executor;

namespace ZalviRo.TabularData.Sql
{
	internal class ExecutedSql : IExecutedSql
	{
		CellHolder _cellSelect;
		Executor _executor;
		IMapLevelInSqlToTablesFieldsAndCriterias _mapLevel2TablesFieldsAndCriterias2;
		MapLevelTree2PathMaps _mapLevelTree2PathMaps;

		public ExecutedSql(CellHolder cellSelect, Executor executor, IMapLevelInSqlToTablesFieldsAndCriterias mapLevel2TablesFieldsAndCriterias2)
		{
			_cellSelect = cellSelect;
			_executor = executor;
			_mapLevel2TablesFieldsAndCriterias2 = mapLevel2TablesFieldsAndCriterias2;

			// The path maps are copied here so GetFinalSql does not depend on _executor, which
			// Dispose clears.
			_mapLevelTree2PathMaps = _executor.MapLevelTree2PathMaps;
		}

		public string GetFinalSql(IDbConnectionProvider dbConnectionProvider)
		{
			IExecutorHelper executorHelper = new ExecutorHelper(dbConnectionProvider);

			CellHolder cellSelect2 = new Replacer(_mapLevel2TablesFieldsAndCriterias2).Browse(_cellSelect);

			// The path replacer works on the level replacer's output, not on _cellSelect, so both
			// rewrites reach the final text.
			CellHolder cellSelect3 = new PathReplacer(new IArgumentsHelperImpl(), _mapLevelTree2PathMaps, executorHelper.GetPathPrefixForExportedTable()).Browse(cellSelect2);

			return TranslateSQL(dbConnectionProvider, cellSelect3);
		}

		string TranslateSQL(IDbConnectionProvider dbConnectionProvider, CellHolder cellSelect)
		{
			DDIXLib.IDdi ddi = dbConnectionProvider.GetDdiConnection();

			Translator translator = new Translator();
			// A terminating semicolon is appended, as Parse appends one before parsing.
			return translator.Translate(cellSelect.ToString() + ";", ddi);
		}

		public void Dispose()
		{
			if (!_disposed)
			{
				_disposed = true;
				if (_executor != null)
				{
					// The list is read before _executor is cleared, and _disposed is set first, so
					// a repeated call does nothing even if a holder throws.
					IList<TempTablesHolderAndCleaner> ttholderAndCleanerList = _executor.TempTablesHolderAndCleanerList;
					_executor = null;
					foreach (TempTablesHolderAndCleaner ttholderAndCleaner in ttholderAndCleanerList)
					{
						ttholderAndCleaner.Dispose();
					}
				}
			}
		}
		bool _disposed = false;
	}
}
