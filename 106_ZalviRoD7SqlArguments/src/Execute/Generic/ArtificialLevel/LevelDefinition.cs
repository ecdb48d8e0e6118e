using System;


namespace ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel
	{
	/// <summary>
	/// This class corresponds to a The level of a generic ArtificialLevelsCatalog
	/// </summary>
	public class LevelDefinition : Data.Catalog.Generic.ArtificialLevel.LevelDefinition, ILevelDefinition
		{
		/// <summary>
		/// The factory that serves requests routed to this level by name.
		/// </summary>
		public ISubLevelExtractDataFactory SubLevelExtractDataFactory { get; set; }

		/// <summary>
		/// Creates a new LevelDefinition
		/// </summary>
		public LevelDefinition(ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelsDefinitions containedBy) : base(containedBy) { }

		public LevelDefinition(Enum type, ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelsDefinitions containedBy) : base(type, containedBy) { }
			}
	}
