/*
 * Runs the extraction for every level and table in the parameters map and records, per level and
 * table alias, how each selected field is named in the data that came back. Go attaches two
 * handlers to an IExecuteImpl, runs it, and detaches them in a finally block. The table handler
 * fills the execution map created at the start of Go, while the data-set hook is empty here and
 * left for subclasses. Go stores its parameters and a fresh result map in fields that the handlers
 * read, so one instance serves one Go call at a time.
 */
using System;
using System.Collections.Generic;
using System.Data;

using ZalviRo.Data.Reader.Reusable;

using ZalviRo.D7Sql.Arguments.Parameters;

using ZalviRo.Data.Reader;

namespace ZalviRo.D7Sql.Arguments.Execute
	{
	public class Executor
		{
		Parameters.IMapLevelInSqlToTablesFieldsAndCriterias parametersMapLevelInSqlToTablesFieldsAndCriterias;
		/// <summary>
		/// Result map of the latest Go call; it is protected so that subclass handlers can add to
		/// it.
		/// </summary>
		protected IMapLevelInSqlToTablesFieldsAndCriterias executionMapLevelInSqlToTablesFieldsAndCriterias;

		public virtual IMapLevelInSqlToTablesFieldsAndCriterias Go (object extraForExecutor, IExtractData extractData, Parameters.IMapLevelInSqlToTablesFieldsAndCriterias parametersMapLevelInSqlToTablesFieldsAndCriterias)
			{
			IExecuteImpl executor = new IExecuteImpl();
			return Go(executor, extraForExecutor, extractData, parametersMapLevelInSqlToTablesFieldsAndCriterias);
			}
		public virtual IMapLevelInSqlToTablesFieldsAndCriterias Go(IExecuteImpl executor, object extraForExecutor, IExtractData extractData, Parameters.IMapLevelInSqlToTablesFieldsAndCriterias parametersMapLevelInSqlToTablesFieldsAndCriterias)
			{
			this.parametersMapLevelInSqlToTablesFieldsAndCriterias = parametersMapLevelInSqlToTablesFieldsAndCriterias;
			// A fresh map is made on each call so results from an earlier Go are not mixed in.
			// Subclasses can supply another map type by overriding the allocator.
			executionMapLevelInSqlToTablesFieldsAndCriterias = allocateMapLevelInSqlToTablesFieldsAndCriterias();
			try
				{
				// Handlers are attached just before Execute, so every table read calls back into
				// this instance's maps.
				executor.DataTableEvent += new OnDataTableEvent (onDataTableEvent);
				executor.DataSetEvent += new OnDataSetEvent (onDataSetEvent);
				executor.Execute(extractData, parametersMapLevelInSqlToTablesFieldsAndCriterias, extraForExecutor);
				}
			finally
				{
				// Removal in finally detaches the handlers even when Execute throws. Delegate
				// removal matches by target and method, so these new delegate instances remove the
				// ones added above.
				executor.DataTableEvent -= new OnDataTableEvent(onDataTableEvent);
				executor.DataSetEvent -= new OnDataSetEvent(onDataSetEvent);
				}
			return executionMapLevelInSqlToTablesFieldsAndCriterias;
			}

		void onDataTableEvent(IReusableDataReader dt, String levelInSql, ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias.OneTableData tableData, object extra)
			{
			manageOnDataTableEvent(dt, levelInSql, tableData, extra);
			}

		void onDataSetEvent(DataReaderSet ds, string levelInSql, ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias tablesFieldsAndCriterias, IDictionary<string, IReusableDataReader> mapTableAliasInFieldsAndCriterias2GeneratedDataTable, Object extra)
			{
			manageOnDataSetEvent(ds, levelInSql, tablesFieldsAndCriterias, mapTableAliasInFieldsAndCriterias2GeneratedDataTable, extra);
			}



		protected virtual MapLevelInSqlToTablesFieldsAndCriterias allocateMapLevelInSqlToTablesFieldsAndCriterias()
			{
			return new MapLevelInSqlToTablesFieldsAndCriterias();
			}


		/// <summary>
		/// Called once per table read. It records, for that table's alias at this level, which
		/// reader column name each selected field maps to.
		/// </summary>
		protected virtual void manageOnDataTableEvent(IReusableDataReader reader, String levelInSql, ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias.OneTableData tableData, object extra)
			{
			IDataReader dataReader = reader.GetDataReader(false);
			// A reader with fewer columns than selected fields cannot give a name to each one in
			// the positional loop below, so the mismatch is reported here.
			if (tableData.SelectedFields.Count > dataReader.FieldCount)
				{
				throw new Exception("tableData.SelectedFields.Count > reader.FieldCount - One of the underlying queries may have been changed");
				}


			// This level's parameter entry seeds the execution entry the first time the level is
			// seen.
			ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias tablesFieldsAndCriteria = parametersMapLevelInSqlToTablesFieldsAndCriterias[levelInSql];


			// Both lookups create their entry on first use, so the map returned here already
			// belongs to the execution result and is filled in place.
			Execute.MapSelectedFieldToActualFieldName mapSelectedFieldToActualFieldName = executionMapLevelInSqlToTablesFieldsAndCriterias.GetTablesFieldsAndCriterias (levelInSql, tablesFieldsAndCriteria).MapAlias2MapSelectedFieldToActualFieldName.GetMapSelectedFieldToActualFieldName (tableData.Alias);

			// A reader that already carries a name map has it passed to MergeDictionaries.Merge
			// with the result map, and the positional loop is skipped.
			if (reader is DataReaderBase)
				{
				DataReaderBase dataReaderBase = (DataReaderBase)reader;
				ZalviRo.dordelix.Collections.MergeDictionaries.Merge<String, String>(mapSelectedFieldToActualFieldName, dataReaderBase.MapSelectedFieldToActualFieldName);
				return;
				}
			// Names are paired by position: the i-th selected field gets the name of the reader's
			// i-th column. For example, selected fields [x, y] with columns [a, b, c] give x to a
			// and y to b, and the extra column is ignored. A selected field listed twice keeps the
			// name from its later position.
			for (int i = 0; i < tableData.SelectedFields.Count; i++)
				{
				string selectedField = tableData.SelectedFields[i];
				string actualFieldName = dataReader.GetName(i);
				mapSelectedFieldToActualFieldName[selectedField] = actualFieldName;
				}
			}

		/// <summary>
		/// Empty hook, called once per level after all of that level's tables are read; subclasses
		/// override it to work on the level's readers together.
		/// </summary>
		protected virtual void manageOnDataSetEvent(DataReaderSet ds, String levelInSql, ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias tablesFieldsAndCriterias, IDictionary<string, IReusableDataReader> mapTableAliasInFieldsAndCriterias2GeneratedDataTable, Object extra)
			{

			}


		}
	}
