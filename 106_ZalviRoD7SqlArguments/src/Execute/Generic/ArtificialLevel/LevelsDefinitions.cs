/*
 * Collection of artificial level definitions that accepts only this namespace's LevelDefinition,
 * checking each item before it reaches the base collection.
 */
using System.Collections.Generic;

using ZalviRo.Data.Catalog.Generic.ArtificialLevel;


namespace ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel
	{
	/// <summary>
	/// This class corresponds to a collection of Level (of an Artificial Levels Catalog)
	/// </summary>
	public class LevelsDefinitions : LevelsDefinitionsBase<ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelDefinition>
		{
		public LevelsDefinitions(ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelsDefinitions parent) : base((ILevelsDefinitions<ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelDefinition>)parent) { }

		public void Add(ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelDefinition item)
			{
			Helper.CheckItemIsLevelDefinition(item);
			base.Add(item);
			}

		/// <summary>
		/// Every item is checked before any is added, so one bad item leaves the collection
		/// unchanged. The sequence is enumerated twice, so it must yield the same items both times.
		/// </summary>
		public void AddRange(IEnumerable<ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelDefinition> items)
			{
			foreach (ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelDefinition item in items)
				{
				Helper.CheckItemIsLevelDefinition(item);
				}

			foreach(ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelDefinition item in items)
				{
				base.Add(item);
				}
			}
		}
	}
