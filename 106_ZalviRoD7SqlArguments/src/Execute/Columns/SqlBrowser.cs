/*
 * Rewrites column references in a SQL cell tree: in each clSQLColumnPath cell whose owning table
 * is found, the last path element is replaced by the actual field name mapped for the current
 * level and table alias, wrapped with a double-quote delimiter. Browse starts the base traversal
 * with a new SqlBrowserEnv holding the map. The createNewBrowser and createNewEnv overrides carry
 * that same map into the browsers and environments created for new levels, so every level resolves
 * against one shared map.
 */
using System;
using ZalviRo.Data;
using ZalviRo.SqlCells;
using ZalviRo.SqlCells.Wrapper;

namespace ZalviRo.D7Sql.Arguments.Execute.Columns
{
   internal class SqlBrowser : ZalviRo.D7Sql.SqlBrowser
   {
      #region Constructors

      /// <summary>
      /// Map from level, then table alias, to the selected field names and their actual names; it
      /// is handed unchanged to every env and child browser built here.
      /// </summary>
      private MapLevelToMapAlias2MapSelectedFieldToActualFieldName mapLevelToMapAlias2MapSelectedFieldToActualFieldName;

      public SqlBrowser(MapLevelInSqlToTablesFieldsAndCriterias map)
      {
         this.mapLevelToMapAlias2MapSelectedFieldToActualFieldName = MapLevelToMapAlias2MapSelectedFieldToActualFieldName.FromMapLevelInSqlToTablesFieldsAndCriterias(map);
      }

      public SqlBrowser(MapLevelToMapAlias2MapSelectedFieldToActualFieldName mapLevelToMapAlias2MapSelectedFieldToActualFieldName)
      {
         this.mapLevelToMapAlias2MapSelectedFieldToActualFieldName = mapLevelToMapAlias2MapSelectedFieldToActualFieldName;
      }

      #endregion

      #region SqlBrowser members

      /// <summary>
      /// Returns the same cell, changed in place: null cells and cells that are not column paths
      /// come back untouched. Example: a path ending in Amount on alias T1, where T1 maps Amount to
      /// Col3, gets Col3 passed through AddDelimiter with a double quote as its last element.
      /// </summary>
      protected override CellHolder ManageD7SQLCell(CellHolderBrowserEnv browserEnv, OneCellHolderData oneCellHolderData, CellHolder cell)
      {
         // The cast expects an env built by Browse or createNewEnv of this class; any other env
         // type fails here.
         SqlBrowserEnv env = (SqlBrowserEnv) browserEnv;

         #region Can't manage null cell

         if (cell.IsNull())
         {
            return cell;
         }

         #endregion

         if (cell.IsKindOf("clSQLColumnPath"))
         {
            MapAlias2MapSelectedFieldToActualFieldName mapAlias2MapSelectedFieldToActualFieldName = this.mapLevelToMapAlias2MapSelectedFieldToActualFieldName[env.CurrentLevelAsString];

            // With IgnoreUnknownFields false, the lookup is asked to throw for a column no table
            // owns; otherwise a null result leaves the cell unchanged.
            bool throwIfTableNotFound = (env.IgnoreUnknownFields == false);
            ZalviRo.D7Sql.SqlBrowserEnv.OneTableAndOneAlias tableFound = env.FindTableOwningColumn(cell, throwIfTableNotFound);
            if (tableFound != null)
            {
               SubCellsHolder subCells = cell.GetSubCells();
               if (subCells.Count >= 1)
               {
                  // Warns the user when the path (sqlColumnPath) is wrong, for instance using 
                  // old MapSelectedFieldToActualFieldName creates by D-7 Queries, or using a query constructed
                  // for one data source on another one
                  if (subCells[0].IsKindOf("clSQLPathElementList") == false)
                  {
                     throw new Exception("Expecting a 'clSQLPathElementList' in a 'clSQLColumnPath'");
                  }
                  SubCellsHolder sqlPathElementListSubCells = subCells[0].GetSubCells();
                  if (sqlPathElementListSubCells.Count <= 0)
                  {
                     throw new Exception("sqlPathElementListSubCells <= 0 !");
                  }
                  // Only the last element, the field name, is translated; earlier path elements
                  // are kept as written.
                  string originalField = sqlPathElementListSubCells[sqlPathElementListSubCells.Count - 1].ToString();
                  MapSelectedFieldToActualFieldName fields = mapAlias2MapSelectedFieldToActualFieldName[tableFound.Alias];
                  // Tries the name as written first, then with double-quote delimiters removed, so
                  // both the plain and the quoted form match the same key; if neither is found, an
                  // exception is thrown.
                  if (fields.ContainsKey(originalField) == false)
                  {
                     // Check for delimited field
                     originalField = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(originalField, '"');
                     if (fields.ContainsKey(originalField) == false)
                     {
                        throw new Exception("Unable to find actual field name for column [" + originalField + "]. One of the underlying queries may have been changed, or the data source may not support some operations (e.g.: criterias) on fields which are not selected for this object: [" + tableFound.Name + "]");
                     }
                  }
                  string actualFieldName = fields[originalField];
                  // Add delimiter
                  sqlPathElementListSubCells[sqlPathElementListSubCells.Count - 1] = CellHolder.CreateCellIdentifier2(ZalviRo.Data.Helper.AddDelimiter(actualFieldName, '"'));
                  // Writes the changed lists back, inner list first, so the rewritten identifier
                  // ends up stored in cell.
                  subCells[0].SetSubCells(sqlPathElementListSubCells);
                  cell.SetSubCells(subCells);
               }
            }
         }

         return cell;
      }

      /// <summary>
      /// Each call gets a fresh env, so no traversal state is shared between calls.
      /// </summary>
      public CellHolder Browse(CellHolder cell)
      {
         SqlBrowserEnv env = new SqlBrowserEnv(this.mapLevelToMapAlias2MapSelectedFieldToActualFieldName);
         cell = base.Browse(cell, env);
         return cell;
      }

      /// <summary>
      /// The child browser takes its map from the env, not from this instance.
      /// </summary>
      protected override ZalviRo.D7Sql.SqlBrowser createNewBrowser(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv env)
      {
         return new SqlBrowser(((SqlBrowserEnv) env).MapLevelToMapAlias2MapSelectedFieldToActualFieldName);
      }

      protected override ZalviRo.D7Sql.SqlBrowserEnv createNewEnv(LevelTreeNode levelTreeNode, ZalviRo.D7Sql.SqlBrowserEnv browserEnv)
      {
         return new SqlBrowserEnv(((SqlBrowserEnv) browserEnv).MapLevelToMapAlias2MapSelectedFieldToActualFieldName);
      }

      #endregion
   }

   #region SqlBrowserEnv

   /// <summary>
   /// Traversal state for this browser: the shared level map and the IgnoreUnknownFields switch,
   /// which has no setter.
   /// </summary>
   internal class SqlBrowserEnv : ZalviRo.D7Sql.SqlBrowserEnv
   {
      #region Constructor

      public SqlBrowserEnv(MapLevelToMapAlias2MapSelectedFieldToActualFieldName mapLevelToMapAlias2MapSelectedFieldToActualFieldName)
      {
         this.mapLevelToMapAlias2MapSelectedFieldToActualFieldName = mapLevelToMapAlias2MapSelectedFieldToActualFieldName;
      }

      #endregion

      #region Members

      private MapLevelToMapAlias2MapSelectedFieldToActualFieldName mapLevelToMapAlias2MapSelectedFieldToActualFieldName;
      public MapLevelToMapAlias2MapSelectedFieldToActualFieldName MapLevelToMapAlias2MapSelectedFieldToActualFieldName
      {
         get { return this.mapLevelToMapAlias2MapSelectedFieldToActualFieldName; }
      }

      private bool ignoreUnknownFields;

      public bool IgnoreUnknownFields
      {
         get { return this.ignoreUnknownFields; }
      }

      #endregion
   }

   #endregion
}
