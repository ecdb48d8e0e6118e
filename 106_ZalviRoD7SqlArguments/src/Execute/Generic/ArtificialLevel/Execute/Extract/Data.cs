/*
 * Sends the extraction of one table to the factory registered for its artificial level. The table
 * path is split on dots, with double quotes as delimiters. The component at position
 * ArtificialLevelsCount - 1 is unquoted and used as the level name, and the matching factory's
 * IExtractData performs the read.
 */
using System;

using ZalviRo.Data.Catalog.Generic.ArtificialLevel;


using ZalviRo.Data.Reader;

using ZalviRo.Data.Reader.Reusable;


namespace ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel.Execute.Extract
	{
	internal class Data : DataBase, IExtractData
		{
		public Data(ILevelsDefinitions levelsDefinitions) : base(levelsDefinitions)
			{
			}

		#region IExtractData Members

		public IReusableDataReader Execute(Parameters.TablesFieldsAndCriterias.OneTableData oneTableData)
			{
			int artificialLevelsCount = ((ILevelsDefinitions<ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelDefinition>)this.levelsDefinitions).ArtificialLevelsCount;
			string[] levels = ZalviRo.Data.Helper.SplitPath(oneTableData.TablePath, '.', '"');
			// The count must be at least 1 and no larger than the number of path components, or
			// the array index falls out of range. For example, with a count of 2 the second
			// component names the level.
			String level = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(levels[artificialLevelsCount-1], '"');
			ISubLevelExtractDataFactory subLevelExtractDataFactory = getISubLevelExtractDataFactory(level);
			IExtractData extractData = subLevelExtractDataFactory.GetIExtractData();
			return extractData.Execute(oneTableData);
			}

		private ISubLevelExtractDataFactory getISubLevelExtractDataFactory (string artificialLevel)
			{
			ISubLevelExtractDataFactory subLevelExtractDataFactory = null;
			if (this.mapSublevelName2ExtractDataFactory.TryGetValue(artificialLevel, out subLevelExtractDataFactory) == false)
				{
				// An unknown level name stops the extraction here instead of yielding an empty
				// reader.
				throw new Exception("ISubLevelExtractDataFactory not found for level [" + artificialLevel + "]");
				}
			return subLevelExtractDataFactory;
			}
		#endregion
		}
	}
