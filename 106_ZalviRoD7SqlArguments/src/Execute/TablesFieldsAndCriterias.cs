/*
 * Pairs the parameter-side tables, fields and criteria of one SQL level with a per-alias map of
 * selected-to-actual field names. The map starts empty and Executor fills it as each table is
 * read.
 */
using ZalviRo.D7Sql.Arguments.Parameters;

namespace ZalviRo.D7Sql.Arguments.Execute
	{
	/// <summary>
	/// Extends <see cref="ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias"/> by adding a member <see cref="ZalviRo.D7Sql.Arguments.Execute.MapAlias2MapSelectedFieldToActualFieldName"/>
	/// </summary>
	public class TablesFieldsAndCriterias
		{

		ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias tablesFieldsAndCriterias;
		MapAlias2MapSelectedFieldToActualFieldName mapAlias2MapSelectedFieldToActualFieldName;

		public TablesFieldsAndCriterias(ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias tablesFieldsAndCriterias)
			{
			this.tablesFieldsAndCriterias = tablesFieldsAndCriterias;
			mapAlias2MapSelectedFieldToActualFieldName = new MapAlias2MapSelectedFieldToActualFieldName();
			}

		/// <summary>
		/// Holds the reference passed to the constructor, so changes made to that parameter object
		/// are visible through this property.
		/// </summary>
		public ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias TablesFieldsAndCriteriasRO { get {  return tablesFieldsAndCriterias; } }
		public MapAlias2MapSelectedFieldToActualFieldName MapAlias2MapSelectedFieldToActualFieldName { get { return mapAlias2MapSelectedFieldToActualFieldName; } }
		}
	}
