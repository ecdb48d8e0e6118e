/*
 * Creates unique quoted placeholder tokens that stand for named queries and records which query
 * each token means. Later it swaps each token in a SQL string for that query's native SQL in
 * parentheses. GetNextPlaceHolder must run before ReplacePlaceHoldersByNativeSQL, because the map
 * is the state the two share.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.Data.Ddi.IDdi.BuilderModel.Data
{
    internal class PlaceHoldersData
    {
        #region Data

        /// <summary>
        /// One Guid per instance, so tokens made by different instances never collide.
        /// </summary>
        readonly Guid _uuidForNativeSQLPlaceHolders = Guid.NewGuid();

        private const string PlaceHolderPrefix = "{{placeholder_}}";

        readonly Dictionary<string, string> _mapPlaceHolderToQueryName = new Dictionary<string, string>();

        public Dictionary<string, string> MapPlaceHolderToQueryName
        {
            get { return _mapPlaceHolderToQueryName; }
        }

        private int _currentPlaceHolderIndex;

        #endregion // Data

        public string GetNextPlaceHolder(string queryName)
        {
            _currentPlaceHolderIndex++;
            // Example: the first call gives the prefix, the Guid, then "_0001"; D4 pads to four
            // digits and widens past 9999.
            string placeHolder = PlaceHolderPrefix + _uuidForNativeSQLPlaceHolders.ToString() + "_" + _currentPlaceHolderIndex.ToString("D4");
            string quotedPlaceholder = "\"" + placeHolder + "\"";
            // The key is the unquoted token, so asking twice for the same query name gives two
            // tokens that both map to it.
            _mapPlaceHolderToQueryName[placeHolder] = queryName;

            return quotedPlaceholder;
        }

        public string ReplacePlaceHoldersByNativeSQL(string sql, ZalviRoProject zalviroPrj,DDIXLib.IDdi modelDDICnx)
        {
            var delimiters = modelDDICnx.GetDelimiters();
            foreach (var placeHolderToQueryName in _mapPlaceHolderToQueryName)
            {
                string nativeSql = "(" + zalviroPrj.GetQueryNativeSQL(placeHolderToQueryName.Value) + ")";
                // The stored token is searched for in the form AddDelimiter builds from the
                // connection's delimiters, not the double-quoted form returned earlier.
                string placeHolder = ZalviRo.Data.Helper.AddDelimiter(placeHolderToQueryName.Key, delimiters);
                sql = sql.Replace(placeHolder, nativeSql);
            }

            return sql;
        }
    }


}
