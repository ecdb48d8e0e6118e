/*
 * Supplies the columns of tables that sit below an artificial level by handing the work to the
 * columns browser of the level named in the table path's first component. Levels are indexed by
 * name at construction. GetColumns then asks that level's sub-browser for the columns of the inner
 * table stored under "initialTableInfo". Each column is rewrapped so it points at the outer table,
 * and the inner column is kept under "initialColumnInfo".
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Data.Catalog.Generic.ArtificialLevel
{
	public class ColumnsBrowserBase<TLevelDefinition, TIOneColumnDefinition> : IColumnsBrowser
		where TLevelDefinition : ILevelDefinition
		where TIOneColumnDefinition : ZalviRo.Data.Catalog.Generic.IOneColumnDefinitionImplBase, new()
	{
		#region Constructors
		public ColumnsBrowserBase(ILevelsDefinitions<TLevelDefinition> levelsDefinition)
		{
			this.levelsDefinition = levelsDefinition;

			// A later level with the same name overwrites an earlier one in the map, because the
			// indexer assignment replaces the entry instead of throwing.
			for (int i = 0; i < levelsDefinition.Count; i++)
			{
				mapLevelName2LevelDefinition[levelsDefinition[i].Name] = levelsDefinition[i];
			}
		}
		#endregion Constructors

		#region getFinalTableDefinition
		private IOneTableDefinition getFinalTableDefinition(IOneTableDefinition table)
		{
			IOneTableDefinition retVal = null;

			object objTableInfo;

			while (true)
			{
				var isFound = table.Extra.TryGetValue("initialTableInfo", out objTableInfo);

				if (!isFound || objTableInfo == null)
					break;

				retVal = (IOneTableDefinition)objTableInfo;
				table = retVal;
			}

			return retVal;
		}
		#endregion getFinalTableDefinition

		#region GetColumns
		public IColumnsList GetColumns(IOneTableDefinition table)
		{
			// Starts empty and stays empty when the path has a single component.
			IColumnsListImpl retVal = new IColumnsListImpl();

			string tablePath = table.Path;

			string[] pathComponents = ZalviRo.Data.Helper.SplitPath(tablePath, '.', '"');

			int numComponents = pathComponents.Length;

			// A single-component path names only a level, which has no columns of its own, so only
			// deeper paths are delegated to the level's browser.
			if (numComponents > 1)
			{
				// Throws KeyNotFoundException when the first component, with quotes removed, is
				// not the exact name of a known level.
				IColumnsBrowser columnsBrowser = mapLevelName2LevelDefinition[ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(pathComponents[0], '"')].SubLevelColumnsBrowserFactory.GetColumnsBrowser();

				string lastPath = ZalviRo.Data.Helper.BuildPath(pathComponents, 1, pathComponents.Length, '.');
				lastPath = ZalviRo.Data.Helper.AddDelimitersOnPath(lastPath, '.', '"');

				// The indexer throws if the table has no "initialTableInfo" entry, so tables
				// passed here must be the wrapped ones built by the artificial-level
				// TablesBrowserBase.GetTables.
				IOneTableDefinition initialTable = (IOneTableDefinition)table.Extra["initialTableInfo"];

				IColumnsList subColumns = columnsBrowser.GetColumns(initialTable);

				IColumnsListImpl subColumnsNew = new IColumnsListImpl();

				foreach (IOneColumnDefinition subColumn in subColumns)
				{
					// Type, sizes, path and comment are copied from the inner column, but the new
					// column belongs to the outer table.
					IOneColumnDefinition newSubColumn = Helper.CreateNewOneColumnDefinition<TIOneColumnDefinition>(table, subColumn.Type, subColumn.DataType, subColumn.Len, subColumn.Dec, subColumn.Path, subColumn.Comment);
					newSubColumn.Extra["initialColumnInfo"] = subColumn;

					subColumnsNew.Add(newSubColumn);
				}

				retVal = subColumnsNew;
			}

			return retVal;
		}
		#endregion GetColumns

		#region FieldsAndProperties
		private ILevelsDefinitions<TLevelDefinition> levelsDefinition;
		private Dictionary<string, TLevelDefinition> mapLevelName2LevelDefinition = new Dictionary<string, TLevelDefinition>();
		#endregion FieldsAndProperties
	}
}
