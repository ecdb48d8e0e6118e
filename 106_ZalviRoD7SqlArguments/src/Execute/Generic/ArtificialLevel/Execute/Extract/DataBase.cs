/*
 * Shared base for artificial-level extractors. It keeps the level definitions, indexes each
 * definition's sub-level extract-data factory by level name, and offers helpers that strip the
 * leading artificial levels from a table path. Each definition is checked by
 * Helper.CheckItemIsLevelDefinition before the cast, so only this namespace's LevelDefinition is
 * accepted. Null definitions are allowed and count as zero artificial levels.
 */
using System;
using System.Collections.Generic;

using ZalviRo.Data;
using ZalviRo.Data.Catalog.Generic.ArtificialLevel;
using ZalviRo.D7Sql.Arguments.Parameters;

using static ZalviRo.D7Sql.Arguments.Parameters.TablesFieldsAndCriterias;

namespace ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel.Execute.Extract
	{
	public class DataBase
		{
		protected ILevelsDefinitions levelsDefinitions;
		/// <summary>
		/// Filled once in the constructor; a later definition with the same Name replaces the
		/// factory of an earlier one.
		/// </summary>
		protected Dictionary<String, ISubLevelExtractDataFactory> mapSublevelName2ExtractDataFactory = new Dictionary<string, ISubLevelExtractDataFactory>();

		#region ArtificialLevelsCount
		/// <summary>
		/// Computed on first read and then cached, so changes to the definitions after that read
		/// are not reflected.
		/// </summary>
		int? _artificialLevelsCount = null;
		public int ArtificialLevelsCount
			{
			get
				{
				if (_artificialLevelsCount == null)
					{
					if (levelsDefinitions == null)
						{
						_artificialLevelsCount = 0;
						}
					else
						{
						_artificialLevelsCount = ((ILevelsDefinitions<ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelDefinition>)levelsDefinitions).ArtificialLevelsCount;
						}
					}
				return _artificialLevelsCount.Value;
				}
			}
		#endregion

		public DataBase(ILevelsDefinitions levelsDefinitions)
			{
			this.levelsDefinitions = levelsDefinitions;

			if (levelsDefinitions != null)
				{
				foreach (ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelDefinition item in (IEnumerable<ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelDefinition>)this.levelsDefinitions)
					{
					Helper.CheckItemIsLevelDefinition(item);

					LevelDefinition levelDefinition = (LevelDefinition)item;
					mapSublevelName2ExtractDataFactory[levelDefinition.Name] = levelDefinition.SubLevelExtractDataFactory;
					}
				}
			}


		/// <summary>
		/// Reads the count from the definitions on every call instead of using the cached property;
		/// null definitions count as zero.
		/// </summary>
		public static String[] GetMyLevelComponents(ILevelsDefinitions levelsDefinitions, Parameters.TablesFieldsAndCriterias.OneTableData oneTableData)
			{
			int l_artificialLevelsCount = 0;
			if (levelsDefinitions != null)
				{
				l_artificialLevelsCount = ((ILevelsDefinitions<ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelDefinition>)levelsDefinitions).ArtificialLevelsCount;
				}
			return GetMyLevelComponents(l_artificialLevelsCount, oneTableData);
			}


		/// <summary>
		/// Splits the path on dots, with double quotes as delimiters, and drops the first
		/// artificialLevelsCount components. For example, a four-component path with a count of 1
		/// returns the last three. A count of zero or less returns every component.
		/// </summary>
		public static String[] GetMyLevelComponents (int artificialLevelsCount, Parameters.TablesFieldsAndCriterias.OneTableData oneTableData)
			{
			String[] levelComponents = ZalviRo.Data.Helper.SplitPath(oneTableData.TablePath, '.', '"');

			if (artificialLevelsCount <= 0)
				{
				return levelComponents;
				}
			int length = levelComponents.Length;
			// A path with exactly as many components as artificial levels passes and yields an
			// empty array; a shorter one throws.
			if (length < artificialLevelsCount)
				{
				throw new CnDD7SqlArgumentsException ("path ["+ oneTableData.TablePath +"] is too small compared to preceding expected levels count (" +artificialLevelsCount.ToString() + ")");
				}
			
			String[] result = new String[length - artificialLevelsCount];
			for (int i = artificialLevelsCount; i < length; i++)
				{
				result[i - artificialLevelsCount] = levelComponents[i];
				}
			
			return result;
			}



		/// <summary>
		/// Returns the parent definitions, or null when there are none, so callers can walk upward
		/// without their own null check.
		/// </summary>
		protected static ILevelsDefinitions nullOrParent(ILevelsDefinitions levelsDefinitions)
			{
			if (levelsDefinitions != null)
				{
				return ((ILevelsDefinitions<ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelDefinition>)levelsDefinitions).Parent;
				}
			else
				{
				return null;
				}
			}

		protected String[] getMyLevelComponents(Parameters.TablesFieldsAndCriterias.OneTableData oneTableData)
			{
			return GetMyLevelComponents(this.levelsDefinitions, oneTableData);
			}

		/// <summary>
		/// Derived from the full path by RemoveDelimitersFromPath, using the same dot and
		/// double-quote characters as the path split.
		/// </summary>
		protected String buildResultTableName(string fullPath)
			{
			return ZalviRo.Data.Helper.RemoveDelimitersFromPath(fullPath, '.', '"');
			}
		}
	}
