/*
 * Hands out a new artificial-level Data extractor, bound to the stored level definitions, on each
 * GetIExtractData call.
 */
using ZalviRo.Data.Catalog.Generic.ArtificialLevel;

namespace ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel
	{
	public class SubLevelExtractDataFactory : ISubLevelExtractDataFactory
		{
		ILevelsDefinitions levelsDefinitions;

		public SubLevelExtractDataFactory(ILevelsDefinitions levelsDefinitions)
			{
			this.levelsDefinitions = levelsDefinitions;
			}


		public IExtractData GetIExtractData()
			{
			return new Execute.Extract.Data(levelsDefinitions);
			}
		}
	}
