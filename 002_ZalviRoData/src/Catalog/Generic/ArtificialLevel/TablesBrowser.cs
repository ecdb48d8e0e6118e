/*
 * Closes the artificial-level tables browser over ILevelDefinition and accepts the untyped level
 * list, casting it to ILevelsDefinitions<ILevelDefinition>. A list of any other kind fails that
 * cast with InvalidCastException at construction.
 */
namespace ZalviRo.Data.Catalog.Generic.ArtificialLevel
{
	public class TablesBrowser<TIOneTableDefinition> : TablesBrowserBase<ILevelDefinition, TIOneTableDefinition>
		where TIOneTableDefinition : IOneTableDefinitionImplBase, new()
	{
		public TablesBrowser(ILevelsDefinitions levelsDefinitions, bool enableDefinitionsCache) : base((ILevelsDefinitions<ILevelDefinition>)levelsDefinitions, enableDefinitionsCache)
        {
		}
		public TablesBrowser(ILevelsDefinitions levelsDefinitions) : base((ILevelsDefinitions<ILevelDefinition>)levelsDefinitions)
        {
		}
	}
}
