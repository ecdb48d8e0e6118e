/*
 * Static catalog helpers. The two ProcessMask overloads turn a dotted mask that may contain quotes
 * into a normalised whole mask, its components and a depth. The creator methods build table or
 * column definitions of any concrete type that has a parameterless constructor. The creators only
 * fill properties, so whatever the caller passes, null paths or comments included, is stored
 * unchanged. Both ProcessMask overloads rely on Data.Helper for splitting and quote handling, and
 * they differ only in how SplitPath is called.
 */
#region

using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

using ZalviRo.dordelix.Arrays;
using ZalviRo.dordelix.Misc;
using ZalviRo.dordelix.Strings;

#endregion

namespace ZalviRo.Data.Catalog.Generic
{
    public static class Helper
    {
        #region Api

        #region Audit
        #endregion

        #region Common

        /// <summary>
        ///     Process masks //
        /// </summary>
        /// <param name="mask"></param>
        /// <param name="localMask"></param>
        /// <param name="componentsWithoutDelimiter"></param>
        /// <param name="components"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public static String ProcessMask(String mask, out String localMask, out String[] componentsWithoutDelimiter,
            out String[] components, out int level)
        {
            // A null or blank mask is replaced by "*" before delimiters are removed, so null gives
            // "*".
            String wholeMask = mask.EmptyIfNull().Trim();
            if (string.Empty == wholeMask) wholeMask = "*";

            wholeMask = Data.Helper.RemoveDelimitersFromPath(wholeMask, '.', '"');
            wholeMask = wholeMask.Trim();
            // localMask is set to "*" whatever the mask is.
            localMask = "*";
            // Components come from the mask argument as given, not from the trimmed whole mask,
            // using the same '.' and '"' arguments as the call above.
            components = Data.Helper.SplitPath(mask, '.', '"');
            componentsWithoutDelimiter = Data.Helper.RemoveDelimiterIfNeeded(
                components);
            // level counts the components left after delimiter removal.
            level = componentsWithoutDelimiter.Length;

            return wholeMask;
        }

        /// <summary>
        /// Same as the overload above, except that components are not returned and SplitPath is
        /// called without the '.' and '"' arguments.
        /// </summary>
        public static String ProcessMask(String mask, out String localMask, out String[] componentsWithoutDelimiter,
            out int level)
        {
            String
                wholeMask = mask.EmptyIfNull().Trim();
            if (string.Empty == wholeMask) wholeMask = "*";
            wholeMask = Data.Helper.RemoveDelimitersFromPath(wholeMask, '.', '"');
            wholeMask = wholeMask.Trim();
            localMask = "*";
            String[] components = Data.Helper.SplitPath(mask);
            componentsWithoutDelimiter = Data.Helper.RemoveDelimiterIfNeeded(
                components);
            level = componentsWithoutDelimiter.Length;

            return wholeMask;
        }
        #endregion

        #region Creators

        #region Level 1
        /// <summary>
        /// Creates TIOneTableDefinition through its parameterless constructor and sets Type, Path
        /// and Comment. Extra is left unset, so the base class returns a new empty dictionary on
        /// its first read.
        /// </summary>
        public static IOneTableDefinition CreateNewOneTableDefinition<TIOneTableDefinition>(Enum type, String path, String comment)
            where TIOneTableDefinition : IOneTableDefinitionImplBase, new()
        {
            TIOneTableDefinition oneTable = new TIOneTableDefinition();
            oneTable.Type = type;
            oneTable.Path = path;
            oneTable.Comment = comment;
            return oneTable;
        }

        /// <summary>
        /// As above, and also stores extra by reference. Passing null gives the same lazily created
        /// empty dictionary.
        /// </summary>
        public static IOneTableDefinition CreateNewOneTableDefinition<TIOneTableDefinition>(Enum type, String path, String comment, IDictionary<object, object> extra)
            where TIOneTableDefinition : IOneTableDefinitionImplBase, new()
        {
            TIOneTableDefinition oneTable = new TIOneTableDefinition();
            oneTable.Type = type;
            oneTable.Path = path;
            oneTable.Comment = comment;
            oneTable.Extra = extra;
            return oneTable;
        }
        #endregion

        #region Level 2
        /// <summary>
        /// Builds a column definition of type TIOneColumnDefinition linked to table, copying kind,
        /// SQL data type, Len, Dec, path and comment without checking any of them.
        /// </summary>
        public static IOneColumnDefinition CreateNewOneColumnDefinition<TIOneColumnDefinition>(IOneTableDefinition table, Enum type, SqlDbType dataType, int len, int dec, String path, String comment)
            where TIOneColumnDefinition : IOneColumnDefinitionImplBase, new()
        {
            TIOneColumnDefinition oneColumnDefinition = new TIOneColumnDefinition();
            oneColumnDefinition.Table = table;
            oneColumnDefinition.Type = type;
            oneColumnDefinition.DataType = dataType;
            oneColumnDefinition.Len = len;
            oneColumnDefinition.Dec = dec;
            oneColumnDefinition.Path = path;
            oneColumnDefinition.Comment = comment;
            return oneColumnDefinition;
        }

        /// <summary>
        /// Same as the previous creator plus the extra dictionary, which is stored as passed and
        /// not copied.
        /// </summary>
        public static IOneColumnDefinition CreateNewOneColumnDefinition<TIOneColumnDefinition>(IOneTableDefinition table, Enum type, SqlDbType dataType, int len, int dec, String path, String comment, IDictionary<object, object> extra)
            where TIOneColumnDefinition : IOneColumnDefinitionImplBase, new()
        {
            TIOneColumnDefinition oneColumnDefinition = new TIOneColumnDefinition();
            oneColumnDefinition.Table = table;
            oneColumnDefinition.Type = type;
            oneColumnDefinition.DataType = dataType;
            oneColumnDefinition.Len = len;
            oneColumnDefinition.Dec = dec;
            oneColumnDefinition.Path = path;
            oneColumnDefinition.Comment = comment;
            oneColumnDefinition.Extra = extra;
            return oneColumnDefinition;
        }
        #endregion

        #endregion

        #endregion
    }
}
