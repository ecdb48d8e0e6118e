/*
 * Closes the columns browser factory over ILevelDefinition so that a plain LevelsDefinitions list
 * can be passed in.
 */
namespace ZalviRo.Data.Catalog.Generic.ArtificialLevel
{
    public class SubLevelColumnsBrowserFactory : SubLevelColumnsBrowserFactoryBase<ILevelDefinition>
	{
		#region Constructors
		public SubLevelColumnsBrowserFactory(ILevelsDefinitions<ILevelDefinition> levelsDefinitions) : base(levelsDefinitions)
		{
		}
		#endregion Constructors
	}
}
