/*
 * Closes the tables browser factory over ILevelDefinition so that a plain LevelsDefinitions list
 * can be passed in.
 */
namespace ZalviRo.Data.Catalog.Generic.ArtificialLevel
{
	public class SubLevelTablesBrowserFactory : SubLevelTablesBrowserFactoryBase<ILevelDefinition>
	{
		#region Constructors
		public SubLevelTablesBrowserFactory(ILevelsDefinitions<ILevelDefinition> levelsDefinitions) :base (levelsDefinitions)
		{
		}
		#endregion Constructors
	}
}
