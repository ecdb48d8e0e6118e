/*
 * Keeps a level list and creates a new artificial-level TablesBrowserBase over it on each request,
 * using IOneTableDefinitionImpl and the constructor without a cache flag. Each browser copies the
 * level names into its own map when built, so levels added later appear only in browsers made
 * afterwards.
 */
namespace ZalviRo.Data.Catalog.Generic.ArtificialLevel
{
    public class SubLevelTablesBrowserFactoryBase<TLevelDefinition> : ISubLevelTablesBrowserFactory, ISubLevelTablesBrowserFactory<LevelDefinition>
		where TLevelDefinition : ILevelDefinition
	{
		#region Constructors
		public SubLevelTablesBrowserFactoryBase(ILevelsDefinitions<TLevelDefinition> levelsDefinitions)
		{
			this.levelsDefinitions = levelsDefinitions;
		}
		#endregion Constructors

		#region Methods

		#region GetTablesBrowser
		public ITablesBrowser GetTablesBrowser()
		{
			return new Generic.ArtificialLevel.TablesBrowserBase<TLevelDefinition, IOneTableDefinitionImpl>(levelsDefinitions);
		}
		#endregion GetTablesBrowser

		#endregion Methods

		#region FieldsAndProperties
		ILevelsDefinitions<TLevelDefinition> levelsDefinitions;
		#endregion FieldsAndProperties
	}
}
