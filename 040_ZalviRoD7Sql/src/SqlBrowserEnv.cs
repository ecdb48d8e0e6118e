/*
 * Holds the state shared while browsing SQL cells: the current nesting level as a comma path, a
 * map from each level's path to the tables and aliases of its FROM list, and an id source for new
 * levels. Setting RootTreeNode recomputes the level string, so later lookups follow the new node.
 * FindTableOwningColumn matches a column's prefix against aliases at the current level, then walks
 * outward through parent levels by trimming the last path segment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.SqlCells;
using ZalviRo.SqlCells.Wrapper;
using ZalviRo.Data;

namespace ZalviRo.D7Sql
{
    public class SqlBrowserEnv : CellHolderBrowserEnv
    {
        public string CurrentLevelAsString { get; set; }
        public IdManager IdManager = new IdManager();
        private LevelTreeNode rootTreeNode = new LevelTreeNode();
        /// <summary>
        /// Keyed by a level path such as "1,3"; each list holds the tables of that level's FROM
        /// list.
        /// </summary>
        public Dictionary<string, List<OneTableAndOneAlias>> MapLevel2FromTables = new Dictionary<string, List<OneTableAndOneAlias>>();

        public SqlBrowserEnv() : base()
        {
            // The root level id is 1, so the starting level string is "1".
            rootTreeNode.Data = 1;
            CurrentLevelAsString = rootTreeNode.FullPath;
        }
        public LevelTreeNode RootTreeNode
        {
            get
            {
                return rootTreeNode;
            }
            set
            {
                rootTreeNode = value;
                CurrentLevelAsString = rootTreeNode.FullPath;
            }
        }
        public class OneTableAndOneAlias
        {
            public string Name { get; set; }
            public string Alias { get; set; }
            public bool IsAliased { get; set; }
        }

        public OneTableAndOneAlias FindTableOwningColumn(CellHolder cell)
        {
            return FindTableOwningColumn(cell, false);
        }
        private OneTableAndOneAlias nullOrThrow(bool bThrow, CellHolder cell)
        {
            if(bThrow)
            {
                throw new Exception("unable to find table owning column [" + cell.ToString() + "]");
            }
            return null;
        }
        public OneTableAndOneAlias FindTableOwningColumn(CellHolder cell, bool bThrow)
        {
            if (cell.IsKindOf("clSQLColumnPath"))
            {
                // More than one sub-cell under the first part is taken as a prefixed column;
                // otherwise no table is resolved.
                if (1 < cell.GetSubCells()[0].GetSubCells().Count)
                {
                    string thecolumnprefix = ZalviRo.Data.Helper.RemoveDelimitersFromPath(cell.clSQLColumnPath_GetPrefix(), '.', '"');
                    // aliased ?
                    string wheretolook_level = this.CurrentLevelAsString;
                    while (MapLevel2FromTables.ContainsKey(wheretolook_level))
                    {
                        foreach(var alias in MapLevel2FromTables[wheretolook_level])
                        {
                            // Both sides go through the same delimiter removal, so they are
                            // compared in one form.
                            if(ZalviRo.Data.Helper.RemoveDelimitersFromPath(alias.Alias, '.', '"') == thecolumnprefix)
                            {
                                // found it
                                return alias;
                            }
                        }
                        // not found, go up the hierarchy
                        int iLastComma = wheretolook_level.LastIndexOf(',');
                        // From "1,3,7" the search tries "1,3" and then "1"; a path with no comma,
                        // the root, ends the walk.
                        if (iLastComma <= 0)
                        {
                            // can't go up the hierarchy
                            return nullOrThrow(bThrow, cell);
                        }
                        else
                        {
                            wheretolook_level = wheretolook_level.Substring(0, iLastComma);
                        }
                    }
                    // Reached when a level has no FROM entry, even if an outer level has one.
                    return nullOrThrow(bThrow, cell);
                }
                else
                {
                    return nullOrThrow(bThrow, cell);
                }
            }
            throw new Exception("Not a clSQLColumnPath");
        }
    }
}
