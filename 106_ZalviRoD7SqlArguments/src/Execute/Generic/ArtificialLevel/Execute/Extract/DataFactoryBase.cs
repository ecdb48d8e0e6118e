/*
 * Indexes each level definition's sub-level extract-data factory by level name, after checking it
 * is this namespace's LevelDefinition. It needs a non-null definitions object, because the
 * constructor enumerates it directly.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Data.Catalog.Generic.ArtificialLevel;

namespace ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel.Execute.Extract
	{
	public class DataFactoryBase
		{
		protected ILevelsDefinitions levelsDefinitions;
		protected Dictionary<String, ISubLevelExtractDataFactory> mapSublevelName2ExtractDataFactory = new Dictionary<string, ISubLevelExtractDataFactory>();

		public DataFactoryBase(ILevelsDefinitions levelsDefinitions)
			{
			this.levelsDefinitions = levelsDefinitions;
			foreach (ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelDefinition item in (IEnumerable<ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelDefinition>)this.levelsDefinitions)
				{
				Helper.CheckItemIsLevelDefinition(item);

				LevelDefinition levelDefinition = (LevelDefinition)item;
				// If two definitions share a name, the later one's factory is kept.
				mapSublevelName2ExtractDataFactory[levelDefinition.Name] = levelDefinition.SubLevelExtractDataFactory;
				}
			}

		}
	}
