/*
 * A column browser for artificial levels that takes its levels through the non-generic
 * ILevelsDefinitions and passes them to ColumnsBrowserBase.
 */
namespace ZalviRo.Data.Catalog.Generic.ArtificialLevel
{
    using System.Data.SqlClient;

    using ZalviRo.dordelix.Arrays;
    using ZalviRo.dordelix.Misc;
    using ZalviRo.dordelix.Strings;

    public class ColumnsBrowser<TIOneColumnDefinition> : ColumnsBrowserBase<ILevelDefinition, TIOneColumnDefinition>
        where TIOneColumnDefinition : IOneColumnDefinitionImplBase, new()
    {
        /// <summary>
        /// The cast throws InvalidCastException if the object passed does not also implement
        /// ILevelsDefinitions&lt;ILevelDefinition&gt;.
        /// </summary>
        public ColumnsBrowser(ILevelsDefinitions levelsDefinition) : base((ILevelsDefinitions<ILevelDefinition>)levelsDefinition)
        {
        }
    }
}
