/*
 * Builds a dictionary keyed by SQL level whose values are the per-alias field-name maps of each
 * execution-side TablesFieldsAndCriterias, dropping the rest of each entry.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.D7Sql.Arguments.Execute.Columns
	{
	public class MapLevelToMapAlias2MapSelectedFieldToActualFieldName : Dictionary<string, MapAlias2MapSelectedFieldToActualFieldName>
		{
		public static MapLevelToMapAlias2MapSelectedFieldToActualFieldName FromMapLevelInSqlToTablesFieldsAndCriterias(IMapLevelInSqlToTablesFieldsAndCriterias map)
			{
			MapLevelToMapAlias2MapSelectedFieldToActualFieldName instance = new MapLevelToMapAlias2MapSelectedFieldToActualFieldName();
			foreach(KeyValuePair<String, TablesFieldsAndCriterias> item in map)
				{
				// Stores a reference to the same per-alias map, so later changes made through the
				// execution entry are visible here.
				instance[item.Key] = item.Value.MapAlias2MapSelectedFieldToActualFieldName;
				}
			return instance;
			}
		}
	}
