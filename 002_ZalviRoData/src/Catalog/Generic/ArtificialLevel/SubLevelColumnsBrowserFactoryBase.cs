/*
 * Keeps a level list and creates a new ColumnsBrowserBase over it on each request, using
 * IOneColumnDefinitionImpl for the rewrapped columns. Each browser builds its name map when it is
 * constructed, so levels added to the list later appear only in browsers created after that.
 */
namespace ZalviRo.Data.Catalog.Generic.ArtificialLevel
{
    public class SubLevelColumnsBrowserFactoryBase<TLevelDefinition> : ISubLevelColumnsBrowserFactory, ISubLevelColumnsBrowserFactory<LevelDefinition>
		where TLevelDefinition : ILevelDefinition
    {
		#region Constructors
		public SubLevelColumnsBrowserFactoryBase(ILevelsDefinitions<TLevelDefinition> levelsDefinitions)
		{
			this.levelsDefinitions = levelsDefinitions;
		}
		#endregion Constructors

		#region Methods

		#region GetColumnsBrowser
		public IColumnsBrowser GetColumnsBrowser()
		{
			return new ColumnsBrowserBase<TLevelDefinition, IOneColumnDefinitionImpl>(levelsDefinitions);
		}
		#endregion GetColumnsBrowser

		#endregion Methods

		#region FieldsAndProperties
		ILevelsDefinitions<TLevelDefinition> levelsDefinitions;
		#endregion FieldsAndProperties
	}
}
