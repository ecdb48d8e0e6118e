/*
 * Lists the tables visible through artificial levels for a mask. A mask that names only a level
 * pattern yields one synthetic table per matching level, tagged with that level's definition. A
 * longer mask is passed, without its first component, to that level's own tables browser. Each
 * table it returns is rewrapped with the quoted level name in front, and the inner table is kept
 * under "initialTableInfo". When DefinitionsCache is set, every result is also stored there by
 * path.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.Data.Catalog.Generic.ArtificialLevel
{
	public class TablesBrowserBase<TLevelDefinition, TIOneTableDefinition> : Generic.TablesBrowserBase<TIOneTableDefinition>
		where TLevelDefinition : ILevelDefinition
		where TIOneTableDefinition : IOneTableDefinitionImplBase, new()
	{
		#region Constructors

		public TablesBrowserBase(ILevelsDefinitions<TLevelDefinition> levelsDefinitions, bool enableDefinitionsCache) : base(enableDefinitionsCache)
        {
			this.init(levelsDefinitions) ;
		}
		public TablesBrowserBase(ILevelsDefinitions<TLevelDefinition> levelsDefinitions) 
        {
			this.init(levelsDefinitions);
		}
		#endregion Constructors

		#region GetTablesList
		#region GetTables
		public override ITablesList GetTables(string mask)
		{
			ITablesList retVal;

			string leveName;
			string[] pathComponents;
			string[] pathComponentsWithoutDelimiter;
			int numPathComponents;

			Helper.ProcessMask(mask, out leveName, out pathComponents, out pathComponentsWithoutDelimiter, out numPathComponents);

			switch (numPathComponents)
			{
				case 0:
					leveName = pathComponents[0];
					break;
				// A single component that contains a wildcard, or is empty, is treated as a
				// pattern over level names instead of a level to descend into; an empty one
				// becomes "*".
				case 1:
					string levelNameTemp = pathComponents[0];
					if (levelNameTemp.Contains('*') || levelNameTemp.Contains('?') || levelNameTemp == string.Empty)
					{
						if (levelNameTemp == string.Empty)
							levelNameTemp = "*";
						leveName = levelNameTemp;
						pathComponents[0] = string.Empty;
						pathComponentsWithoutDelimiter[0] = string.Empty;
						numPathComponents = 0;
					}
					break;
				default:
					break;
			}

			if (numPathComponents == 0)
			{
				retVal = new ITablesListImpl();

				for (int i = 0; i < levelsDefinition.Count; i++)
				{
					ILevelDefinition levelDefinition = levelsDefinition[i];

					// Level names are tested against the pattern with the shared Like helper.
					if (ZalviRo.dordelix.Strings.Helper.Like(levelDefinition.Name, leveName))
					{
						// The name is quoted with '"' so the resulting path splits back correctly
						// through SplitPath.
						string levelNameWithDelimiter = ZalviRo.Data.Helper.AddDelimiter(levelDefinition.Name, '"');
						string levelNameWithDelimiterAndComment = levelDefinition.Description;
						IOneTableDefinition tableDefinition = createNewOneTableDefinition(levelDefinition.Type, levelNameWithDelimiter, levelNameWithDelimiterAndComment);
						// FindLevelDefinitionForPath reads this entry to move into the level; the
						// key string matches the constant in LevelsDefinitions.
						tableDefinition.Extra["ZalviRo.Data.Catalog.Generic.LevelDefinition"] = levelDefinition;
						tableDefinition.Hidden = levelDefinition.Hidden;
						retVal.Add(tableDefinition);
					}
				}
			}
			else
			{
				string levelName0 = pathComponents[0];
				// Throws KeyNotFoundException unless the first component exactly matches a level
				// name in the map.
				var levelDefinition0 = mapLevelName2LevelDefinition[levelName0];
				ITablesBrowser subTablesBrowser = levelDefinition0.SubLevelTablesBrowserFactory.GetTablesBrowser();

				// The remaining components, with quotes removed, become the mask passed to the
				// sub-browser.
				string newPath = ZalviRo.Data.Helper.BuildPath(pathComponentsWithoutDelimiter, 1, pathComponentsWithoutDelimiter.Length, '.');

				ITablesList subList = subTablesBrowser.GetTables(newPath);

				ITablesListImpl subTables = new ITablesListImpl();

				foreach (IOneTableDefinition subTable in subList)
				{
					string path = ZalviRo.Data.Helper.BuildPath(ZalviRo.Data.Helper.AddDelimiter(levelName0, '"'), subTable.Path, '.');
					string comment = subTable.Comment;
					IOneTableDefinition _subTable = createNewOneTableDefinition(subTable.Type, path, comment);
					// ColumnsBrowserBase.GetColumns reads this entry to reach the inner table.
					_subTable.Extra["initialTableInfo"] = subTable;
					subTables.Add(_subTable);
				}

				retVal = subTables;
			}

			// Both level entries and wrapped tables are cached, keyed by their full outer path.
			if (DefinitionsCache != null)
			{
				foreach (IOneTableDefinition table in retVal)
				{
					DefinitionsCache.StoreTableDefinition(table.Path, table);
				}
			}

			return retVal;
		}
		IOneTableDefinition createNewOneTableDefinition(Enum type, string path, string comment)
		{
			// The new() constraint lets the browser create whichever concrete definition type the
			// caller chose.
			TIOneTableDefinition tableDefinition = new TIOneTableDefinition();
			tableDefinition.Type = type;
			tableDefinition.Path = path;
			tableDefinition.Comment = comment;
			return tableDefinition;
		}
		IOneTableDefinition createNewOneTableDefinition(string path, string comment)
		{
			return createNewOneTableDefinition(TableTypeEnum.ArtificialLevel, path, comment);
		}
		#endregion GetTables

		#endregion GetTablesList

		#region init
		void init(ILevelsDefinitions<TLevelDefinition> levelsDefinition)
		{
			// Both constructors fill the name map here; if two levels share a name, the later one
			// replaces the earlier.
			this.levelsDefinition = levelsDefinition;

			for (int i = 0; i < levelsDefinition.Count; i++)
			{
				mapLevelName2LevelDefinition[levelsDefinition[i].Name] = levelsDefinition[i];
			}
		}
		#endregion init

		#region Fields and Properties
		ILevelsDefinitions<TLevelDefinition> levelsDefinition;
		Dictionary<string, TLevelDefinition> mapLevelName2LevelDefinition = new Dictionary<string, TLevelDefinition>();
		#endregion Fields and Properties
	}
}
