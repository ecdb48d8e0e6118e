/*
 * Describes one named artificial level: factories for browsing what lies below it, the list that
 * owns it, its table type and whether it is hidden.
 */
using System;

namespace ZalviRo.Data.Catalog.Generic.ArtificialLevel
{
	public interface ILevelDefinition
	{
		string Name { get; set; }
		string Description { get; set; }
		ISubLevelTablesBrowserFactory SubLevelTablesBrowserFactory { get; set; }
		ISubLevelColumnsBrowserFactory SubLevelColumnsBrowserFactory { get; set; }

		ILevelsDefinitions ContainedBy { get; set; }

		Enum Type { get; set; }
		bool Hidden { get; set; }
	}
}
