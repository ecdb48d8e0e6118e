using System;
using System.Collections.Generic;


namespace ZalviRo.D7Sql.Arguments.Execute
	{
	/// <summary>
	/// Maps between the level in Sql and the Collection of tables: fields and criteria
	/// </summary>
	/// <remarks>
	/// Keys are Strings corresponding to the level in Sql
	/// </remarks>
	public class MapLevelInSqlToTablesFieldsAndCriterias : Dictionary<String, TablesFieldsAndCriterias>, IMapLevelInSqlToTablesFieldsAndCriterias
		{
		/// <summary>
		/// Creates the execution entry for a level on first use and wraps the parameter-side
		/// description. Later calls return the existing entry and ignore the argument.
		/// </summary>
		public virtual TablesFieldsAndCriterias GetTablesFieldsAndCriterias(String levelInSql, ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias tablesFieldsAndCriterias)
			{
			if (this.ContainsKey(levelInSql) == false)
				{
				this[levelInSql] = new TablesFieldsAndCriterias(tablesFieldsAndCriterias);
				}
			return this[levelInSql];
			}

		}
	}
