using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Data;
using ZalviRo.SqlCells;
using ZalviRo.SqlCells.Wrapper;

namespace ZalviRo.D7Sql
{
    public abstract class AfterManageCellBase
    {
        public abstract void process(CellHolder cell, SqlBrowserEnv env);
    }

    class afterFromList : AfterManageCellBase
    {
        public override void process(CellHolder cell, SqlBrowserEnv env)
        {
            // add all tables and aliases to MapLevel2FromTables at the current level
            string lv = env.CurrentLevelAsString;
            List<SqlBrowserEnv.OneTableAndOneAlias> l = new List<SqlBrowserEnv.OneTableAndOneAlias>();
            foreach (CellHolder c in cell.GetSubCells())
            {
                if (c.IsKindOf("clSQLTablePathBase"))
                {
                    string alias_as_string = c.clSQLTablePathBase_GetAliasAsString();
                    string withoutAlias_as_string = c.clSQLTablePathBase_GetAsStringWithoutAlias();
                    l.Add(new SqlBrowserEnv.OneTableAndOneAlias() { 
                        Alias = alias_as_string, 
                        Name = withoutAlias_as_string,
                        IsAliased = c.IsKindOf("clSQLTablePathWithAlias")
                    });
                    // The same list instance is stored on every table cell, so the level ends up
                    // mapped to all tables in this FROM list; a FROM list with no table path cells
                    // leaves the map untouched.
                    env.MapLevel2FromTables[lv] = l;
                }
            }
        }
    }

    class testAfterManageCell : AfterManageCellBase
    {
        public override void process(CellHolder cell, SqlBrowserEnv env)
        {
        }
    }

    /// <summary>
    /// Runs the queued after-steps when disposed, which is after ManageD7SQLCell has replaced the
    /// cell, so they see the managed cell and env.
    /// </summary>
    class AfterManageCellManager : IDisposable
    {
        List<AfterManageCellBase> list = new List<AfterManageCellBase>();
        CellHolder cell;
        SqlBrowserEnv env;
        public void SetCellAndEnv(CellHolder cell, SqlBrowserEnv env)
        {
            this.cell = cell;
            this.env = env;
        }

        public void Add(AfterManageCellBase afc)
        {
            list.Add(afc);
        }
        public virtual void Dispose()
        {
            foreach(var c in list)
            {
                c.process(cell, env);
            }
        }
    }

    public abstract class SqlBrowser : CellHolderBrowser
    {
        protected abstract SqlBrowser createNewBrowser(LevelTreeNode levelTreeNode,SqlBrowserEnv currentEnv);
        protected abstract SqlBrowserEnv createNewEnv(LevelTreeNode levelTreeNode, SqlBrowserEnv currentEnv);
        protected abstract CellHolder ManageD7SQLCell(CellHolderBrowserEnv browserEnv, OneCellHolderData oneCellHolderData, CellHolder cell);
        protected override CellHolder ManageCell(CellHolderBrowserEnv browserEnv, OneCellHolderData oneCellHolderData, CellHolder cell)
        {
            var env = (SqlBrowserEnv)browserEnv;
            // here are the codes for handling clSQLSelectStatement, clSQLFromList

            using (var AfterManager = new AfterManageCellManager())
            {

                if (false == cell.IsNull())
                {
                    if (cell.IsKindOf("clSQLFromList"))
                    {
                        // in order to find the parent table for a column, we need to compile a dictionary
                        // that contains all tables of a level (currently list of tables only supported in the 
                        // from statement), after it's done we need to process the children
                        AfterManager.Add(new afterFromList());
                    }
                    else if (cell.IsKindOf("clSQLSelectExprBinaryOperatorAny"))
                    {
                        // support left<op>right where both operands need to be processed, it does not
                        // mean that <op> is a binary operator; for example <op> might be 'UNION', referred
                        // to clSQLUnionalSelect in syntax.txt, other binary such operators can be supported
                        // they all share the same rule 
                        // for example the following Cells
                        // [SELECT table1.col1 FROM table1 UNION SELECT table2.col2 FROM table2]
                        // will be like this
                        //
                        // CELL_HOLDER clSQLSelectExprBinaryOperatorAny
                        // 0  CELL_HOLDER clSQLSelectStatement
                        // 1  CELL_HOLDER spacetext [ ]
                        // 2  CELL_HOLDER clSQLUnionSelect
                        // 3  CELL_HOLDER clSQLSelectStatement
                        var subc = cell.GetSubCells();
                        // Assumes the four-slot layout shown above; indexes 0 and 3 are the two
                        // operands and fewer sub cells throws.
                        var sub0 = subc[0];
                        var sub3 = subc[3];
                        // Each operand gets its own browser at the current root level, so both
                        // sides are treated as siblings rather than one nested in the other.
                        var sub0new = createNewBrowser(env.RootTreeNode,env).Browse(sub0, env);
                        subc[0] = sub0new;
                        var sub3new = createNewBrowser(env.RootTreeNode, env).Browse(sub3, env);
                        subc[3] = sub3new;
                        cell.SetSubCells(subc);
                        // The operands are already browsed, so the outer browse must skip them to
                        // avoid handling them twice.
                        oneCellHolderData.AddSubCellsToIgnore(0);
                        oneCellHolderData.AddSubCellsToIgnore(3);

                    }
                    else if (cell.IsKindOf("clSQLSelectStatement"))
                    {
                        var subc = cell.GetSubCells();
                        // Sub cell 1 is browsed first under the new level, so any tables it
                        // registers are in the shared map before the other sub cells look up
                        // columns.
                        var withstats = subc[1];
                        // Clone keeps the caller's root unchanged; the new level hangs under the
                        // copy.
                        var rootnew = (LevelTreeNode)env.RootTreeNode.Clone();
                        var levelnew1 = env.IdManager.NextId();
                        var levelnew = (LevelTreeNode)rootnew.Add(levelnew1);
                        var env_in_after_with = createNewEnv(levelnew, env);
                        // Shares the same dictionary rather than a copy, so FROM lists found at
                        // inner levels stay visible to outer lookups walking up the path.
                        env_in_after_with.MapLevel2FromTables = env.MapLevel2FromTables;
                        env_in_after_with.RootTreeNode = levelnew;
                        var withstats_new = createNewBrowser(levelnew, env).Browse(withstats, env_in_after_with);
                        subc[1] = withstats_new;
                        cell.SetSubCells(subc);
                        for (int i = 0; i < subc.Count(); i++)
                        {
                            if (1 != i)
                            {
                                var sub0 = subc[i];
                                // The remaining sub cells use the new env, so their
                                // CurrentLevelAsString is the new level's path.
                                var sub0new = createNewBrowser(env.RootTreeNode, env).Browse(sub0, env_in_after_with);
                                subc[i] = sub0new;
                                cell.SetSubCells(subc);
                            }
                        }
                        // All sub cells were browsed above, so the generic walk and further
                        // browsing are turned off to avoid a second pass.
                        oneCellHolderData.ProcessSubCells = false;
                        this.SetStopBrowsing(true);
                    }
                }
                cell = ManageD7SQLCell(env, oneCellHolderData, cell);
                // Must be set before the using block ends, since Dispose runs the after-steps with
                // whatever cell and env are stored here.
                AfterManager.SetCellAndEnv(cell, env);
            }
            return cell;
        }
    }
}
