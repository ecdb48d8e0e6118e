using System.Collections;
using System.Collections.Generic;

namespace ZalviRo.Data.Catalog.Generic.ArtificialLevel
{
    /// <summary>
    /// List of levels. Parent links to an enclosing list, and ArtificialLevelsCount is the depth of
    /// that chain.
    /// </summary>
    public interface ILevelsDefinitions<TLevelDefinition> : IList<TLevelDefinition>, ILevelsDefinitions where TLevelDefinition : ILevelDefinition
	{
		ILevelsDefinitions<TLevelDefinition> Parent { get; set; }
		int ArtificialLevelsCount { get; }
	}

    /// <summary>
    /// Untyped handle on a list of levels; callers cast it to ILevelsDefinitions&lt;TLevelDefinition&gt;.
    /// </summary>
    public interface ILevelsDefinitions
    {
    }
}
