/*
 * Drives the per-level reads. For each level in the parameters map it lists the tables to read,
 * asks the IExtractData for one reader per table, and reports each reader through DataTableEvent.
 * When DataSetEvent is set, the level's readers are also gathered into a DataReaderSet and a
 * dictionary keyed by alias, and the event is raised once after the level's last table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Data.Reader.Reusable;

using ZalviRo.D7Sql.Arguments.Parameters;
using ZalviRo.Data.Reader;

namespace ZalviRo.D7Sql.Arguments.Execute
	{
	public class IExecuteImpl : IExecute
		{
		public OnDataTableEvent DataTableEvent { get; set; }
		public OnDataSetEvent DataSetEvent { get; set; }

		public void Execute(IExtractData extractData, Parameters.IMapLevelInSqlToTablesFieldsAndCriterias mapLevel2FieldsAndCriterias, object extra)
			{
			foreach (KeyValuePair<String, Parameters.TablesFieldsAndCriterias> kvPair1 in mapLevel2FieldsAndCriterias)
				{
				String s_level = kvPair1.Key;
				Parameters.TablesFieldsAndCriterias tablesFieldsAndCriterias = kvPair1.Value;

				Parameters.TablesFieldsAndCriterias.ReworkedData reworkedData = tablesFieldsAndCriterias.Data;

				DataReaderSet ds = new DataReaderSet();
				IDictionary<string, IReusableDataReader> mapTableAliasInFieldsAndCriterias2GeneratedDataTable = new Dictionary<String, IReusableDataReader>();


				// Virtual so subclasses can reorder or filter the tables; by default it keeps the
				// dictionary's enumeration order.
				IList<KeyValuePair<string, Parameters.TablesFieldsAndCriterias.OneTableData>> l = prepareListOfTablesToReadDataFrom(reworkedData);

				foreach (KeyValuePair<String, Parameters.TablesFieldsAndCriterias.OneTableData> tableData in l)
					{
					String sAlias = tableData.Key;
					Parameters.TablesFieldsAndCriterias.OneTableData oneTableData = tableData.Value;

					IReusableDataReader dt;
					try
						{
						dt = extractData.Execute(oneTableData);
						}
					catch (Exception exception)
						{
						// A failed read is wrapped with the table path and the ExtractData kind.
						// No event is raised for that table, and the remaining tables and levels
						// are not read.
						throw new CnDD7SqlArgumentsException("Error getting data from " + oneTableData.TablePath + ". ", exception, CnDD7SqlArgumentsExceptionEnum.ExtractData);
						}

					if (DataTableEvent != null)
						{
						DataTableEvent(dt, s_level, oneTableData, extra);
						}

					// Readers are only collected when a set-event handler is attached.
					if (DataSetEvent != null)
						{
						ds.Readers.Add(dt);
						mapTableAliasInFieldsAndCriterias2GeneratedDataTable[sAlias] = dt;
						}
					}

				// Raised even for a level with no tables, in which case it carries an empty set.
				if (DataSetEvent != null)
					{
					DataSetEvent(ds, s_level, tablesFieldsAndCriterias, mapTableAliasInFieldsAndCriterias2GeneratedDataTable, extra);
					}
				}
			}

		protected virtual IList<KeyValuePair<String, Parameters.TablesFieldsAndCriterias.OneTableData>> prepareListOfTablesToReadDataFrom(Parameters.TablesFieldsAndCriterias.ReworkedData data)
			{
			return data.MapAlias2OneTableData.ToList();
			}

		}
	}
