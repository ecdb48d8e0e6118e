/*
 * Ordered list of level definitions that rejects duplicate names in Add and AddRange. It also
 * resolves a dotted, quoted path to the level that holds a table of a requested type.
 * FindLevelDefinitionForPath treats the first component as a top-level name. For each following
 * component it lists the current level's tables and matches them by name, moving into a nested
 * level whenever a matched table carries one in Extra. Parent links lists into a chain, and
 * ArtificialLevelsCount reports how deep that chain is.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo;
using ZalviRo.Data;

namespace ZalviRo.Data.Catalog.Generic.ArtificialLevel
{
    public class LevelsDefinitionsBase<TLevelDefinition> : List<TLevelDefinition>, ILevelsDefinitions<TLevelDefinition> where TLevelDefinition : ILevelDefinition
	{
		#region Constructors
		public LevelsDefinitionsBase(ILevelsDefinitions<TLevelDefinition> parent)
		{
			Parent = parent;
		}
		#endregion Constructors

		#region Methods

		#region checkUniqueName
		/// <summary>
		/// Two levels count as equal when their Name strings are equal under ordinary string ==,
		/// which is case-sensitive.
		/// </summary>
		private class NameEqualityComparer : IEqualityComparer<TLevelDefinition>
		{
			#region Implementation of IEqualityComparer<TLevelDefinition>
			public bool Equals(TLevelDefinition x, TLevelDefinition y)
			{
				return x.Name == y.Name;
			}
			public int GetHashCode(TLevelDefinition obj)
			{
				return obj.Name.GetHashCode();
			}
			#endregion Implementation of IEqualityComparer<TLevelDefinition>
		}
		/// <summary>
		/// Scans the whole list on every call, so adding n levels one at a time costs on the order
		/// of n squared comparisons.
		/// </summary>
		private void checkUniqueName(TLevelDefinition levelDefinition)
		{
			if (this.Contains(levelDefinition, new NameEqualityComparer()))
				throw new Exception("A level with name [" + levelDefinition.Name + "] already exists.");
		}
		#endregion checkUniqueName

		#region Add
		/// <summary>
		/// The new modifier only hides List.Add, so the name check runs only when the call goes
		/// through this type. A call through a List&lt;T&gt; or IList&lt;T&gt; reference skips the
		/// check.
		/// </summary>
		public new void Add(TLevelDefinition levelDefinition)
		{
			checkUniqueName(levelDefinition);

			base.Add(levelDefinition);
		}
		#endregion Add

		#region AddRange
		/// <summary>
		/// All items are checked before any is added, so a single clash adds nothing. Items are
		/// checked only against the list's current contents, so duplicates inside the collection
		/// itself are not caught.
		/// </summary>
		public new void AddRange(IEnumerable<TLevelDefinition> collection)
		{
			foreach (TLevelDefinition item in collection)
			{
				checkUniqueName(item);
			}

			base.AddRange(collection);
		}
		#endregion AddRange

		#region FindLevelDefinitionForPath
		/// <summary>
		/// Its return type is ILevelDefinition so callers can write return nullOrThrow(...)
		/// directly.
		/// </summary>
		static private ILevelDefinition nullOrThrow(string path, bool bThrow)
		{
			if (bThrow)
				throw new Exception("level definition not found for path [" + path + "]");
			return null;
		}

		/// <summary>
		/// Matches only when both values have the same enum type and the same integer value. For
		/// example, TableTypeEnum.Cube does not match a value of a different enum type that also
		/// equals 6.
		/// </summary>
		bool testLevel(Enum tableTypeToFind, Type tableTypeToFindType, Enum typeOfTable)
		{
			if (typeOfTable.GetType() == tableTypeToFindType)
			{
				int iTypeOfTable = (int)Enum.ToObject(tableTypeToFindType, typeOfTable);
				int iTableTypeToFind = (int)Enum.ToObject(tableTypeToFindType, tableTypeToFind);
				if (iTypeOfTable == iTableTypeToFind)
				{
					return true;
				}

			}
			return false;
		}
		/// <summary>
		/// whichToFind is a zero-based count of matches: foundIndex starts at -1 and rises by one
		/// for each level or table whose type matches. The out parameters hold the most recent
		/// match, so whichToFind 0 returns the first match.
		/// </summary>
		public ILevelDefinition FindLevelDefinitionForPath(string path, Enum tableTypeToFind, out IOneTableDefinition tableDefinitionAtFoundLevel, out string pathAtFoundLevel, int whichToFind, bool bThrow)
		{
			tableDefinitionAtFoundLevel = null;
			pathAtFoundLevel = null;

			int foundIndex = -1;

			Type tableTypeToFindType = tableTypeToFind.GetType();

			string[] pathComponents = ZalviRo.Data.Helper.SplitPath(path, '.', '"');
			string[] pathComponentsWithoutDelimiter = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(pathComponents, '"');

			// When bThrow is true, an unknown first component makes GetLevelDefinition throw its
			// own message before nullOrThrow is reached.
			ILevelDefinition currentLevelDefinition = GetLevelDefinition(pathComponentsWithoutDelimiter[0], bThrow);
			if (currentLevelDefinition == null)
				return nullOrThrow(path, bThrow);

			ILevelDefinition tableLevelDefinition = currentLevelDefinition;
			// The top-level entry can itself match; in that case there is no table definition to
			// report, so the out table is null.
			if (testLevel(tableTypeToFind, tableTypeToFindType, currentLevelDefinition.Type))
			{
				foundIndex++;
				tableDefinitionAtFoundLevel = null;
				pathAtFoundLevel = ZalviRo.Data.Helper.BuildPath(pathComponents, 0, pathComponents.Length - 1, '.');
				if (foundIndex == whichToFind)
				{
					return tableLevelDefinition;
				}
			}

			int iComponent = 1;
			bool isFirstTime = true;
			// Counts the components consumed since the walk last switched level definitions; it
			// selects which component of each returned table path is compared.
			int nPassedLevelsForCurrentLevelDefinitions = 0;

			while (iComponent < pathComponentsWithoutDelimiter.Length)
			{
				//Extract the table definition at the current level
				string mask = "*";

				// The first lookup under a level lists everything with "*". Later lookups narrow
				// the listing with a mask built from the components already passed within the
				// current level.
				if (!isFirstTime)
				{
					mask = ZalviRo.Data.Helper.BuildPath(pathComponents, iComponent - nPassedLevelsForCurrentLevelDefinitions, iComponent - 1 + nPassedLevelsForCurrentLevelDefinitions - 1, '.');
				}
				isFirstTime = false;

				// Only the first table whose selected path component, with quotes removed, equals
				// the current path component is used.
				IOneTableDefinition tableDefinition = GetTablesList(currentLevelDefinition, mask).Where(data => ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(ZalviRo.Data.Helper.SplitPath(data.Path, '.', '"')[nPassedLevelsForCurrentLevelDefinitions], '"') == pathComponentsWithoutDelimiter[iComponent]).FirstOrDefault();
				if (tableDefinition == null)
					return nullOrThrow(path, bThrow);

				Enum tableType = tableDefinition.Type;
				if (testLevel(tableTypeToFind, tableTypeToFindType, tableType))
				{
					foundIndex++;
					tableDefinitionAtFoundLevel = tableDefinition;
					pathAtFoundLevel = ZalviRo.Data.Helper.BuildPath(pathComponents, iComponent, pathComponents.Length - 1, '.');
					if (foundIndex == whichToFind)
					{
						return currentLevelDefinition;
					}
				}
				// With whichToFind -1 the walk stops once at least two matches have been counted.
				// For example, a match at the top level and another at component 1 make foundIndex
				// 1, and the current level is returned.
				if ((-1 == whichToFind && foundIndex > 0))
				{
					return currentLevelDefinition;
				}

				nPassedLevelsForCurrentLevelDefinitions++;

				// A table entry that carries a level definition, as set by
				// TablesBrowserBase.GetTables, moves the walk into that nested level and restarts
				// the passed-component count.
				if (tableDefinition.Extra.ContainsKey("ZalviRo.Data.Catalog.Generic.LevelDefinition"))
				{
					currentLevelDefinition = (ILevelDefinition)tableDefinition.Extra["ZalviRo.Data.Catalog.Generic.LevelDefinition"];
					nPassedLevelsForCurrentLevelDefinitions = 0;
				}

				iComponent++;
			}

			// Running out of path components before reaching whichToFind ends as not found.
			return nullOrThrow(path, bThrow);
		}
		#endregion FindLevelDefinitionForPath

		#region GetLevelDefinitionForPath
		public ILevelDefinition GetLevelDefinitionForPath(string path, bool bThrow)
		{
			return null;
		}
		#endregion GetLevelDefinitionForPath

		#region GetLevelDefinition
		/// <summary>
		/// Linear search by exact, case-sensitive Name; the first match wins.
		/// </summary>
		public ILevelDefinition GetLevelDefinition(string componentWithoutDelimiter, bool bThrow)
		{
			foreach (ILevelDefinition levelDefinition in this)
			{
				if (levelDefinition.Name == componentWithoutDelimiter)
					return levelDefinition;
			}
			if (bThrow)
				throw new Exception("Level definition not found for [" + componentWithoutDelimiter + "]");
			return null;
		}
		#endregion GetLevelDefinition

		#region GetTablesList
		/// <summary>
		/// Creates a fresh tables browser through the level's factory on every call.
		/// </summary>
		public static ITablesList GetTablesList(ILevelDefinition iLevelDefinition, string mask)
		{
			return iLevelDefinition.SubLevelTablesBrowserFactory.GetTablesBrowser().GetTables(mask);
		}
		#endregion GetTablesList

		#endregion Methods

		#region ILevelsDefinitions
		#region Parent
		private ILevelsDefinitions<TLevelDefinition> parent;

		public ILevelsDefinitions<TLevelDefinition> Parent
		{
			get
			{
				return parent;
			}
			set
			{
				parent = value;
				artificalLevelsCountCache = null;
			}
		}
		#endregion Parent

		#region ArtificialLevelsCount
		private int? artificalLevelsCountCache = null;
		public int ArtificialLevelsCount
		{
			get
			{
				// Counts this list plus every ancestor: a root list gives 1 and its child gives 2.
				// The value is recomputed on every read, so a Parent chain that loops back on
				// itself would recurse without end.
				int retVal = 1;

				if (Parent != null)
				{
					retVal = retVal + Parent.ArtificialLevelsCount;
				}

				artificalLevelsCountCache = retVal;

				return retVal;
			}
		}
		#endregion ArtificialLevelsCount
		#endregion ILevelsDefinitions
	}
}
