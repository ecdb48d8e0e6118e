/*
 * Non-generic level list over ILevelDefinition, plus the Extra key under which synthetic table
 * entries carry their level definition.
 */
using ZalviRo;

namespace  ZalviRo.Data.Catalog.Generic.ArtificialLevel
{
	public class LevelsDefinitions : LevelsDefinitionsBase<ILevelDefinition>
	{
		public const string ZalviRo_Data_Catalog_Generic_LevelDefinition_Key = "ZalviRo.Data.Catalog.Generic.LevelDefinition";

		#region Constructors
		public LevelsDefinitions(ILevelsDefinitions<ILevelDefinition> parent) : base(parent)
		{
		}

		#endregion Constructors

	}
}
