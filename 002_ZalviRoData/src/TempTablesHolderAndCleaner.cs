/*
 * Keeps a list of table names and drops each of them, under a shared prefix and on a shared
 * connection, when disposed or finalized, unless CleanupDisabled is set. Disposal tries every
 * table and remembers which ones succeeded. After a first failure it tries to reopen the
 * connection and retries only the rest; a second failure is swallowed. The list is emptied at the
 * end in every case, so a later call drops nothing.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;

namespace ZalviRo.Data
    {
    /// <summary>
    /// Helper class which allow to save temporary  table names for further deletion
    /// </summary>
    public class TempTablesHolderAndCleaner : List<String>, IDisposable
        {
        #region private datas
        /// <summary>
        /// Used for every drop; it is not opened or closed here except for the reopen attempt
        /// before the retry.
        /// </summary>
        DbConnection cnx;

        /// <summary>
        /// Prepended to each stored name to form the full table path.
        /// </summary>
        string prefixTables;
        #endregion

        #region ctor

        public TempTablesHolderAndCleaner(DbConnection cnx, String prefixTables)
            {
            this.cnx = cnx;
            this.prefixTables = prefixTables;
            }
        #endregion

        #region IDisposable pur implemented
        /// <summary>
        /// Drop all temps tables defined in this object
        /// </summary>
        ~TempTablesHolderAndCleaner()
            {
            dispose(false);
            }

        public virtual void Dispose()
            {
          dispose(true);
            }

        protected virtual void dispose(bool disposing)
            {
            try
                {
                // Returning here still runs the finally block, so the names are cleared even when
                // cleanup is disabled.
                if (CleanupDisabled)
                    return;

                // Names already dropped; the retry pass skips them, so each table is dropped only
                // once.
                Dictionary<string, int> droppedTables = new Dictionary<string, int>();
                bool retryDone = false;
                while(true)
                    try
                        {
                        // drop all tables which remains in the dataSet
                        using (var cmd = cnx.CreateCommand())
                            {
                            List<string> undroppedTables = new List<string>();
                            foreach (string tableName in this)
                                {
                                if (droppedTables.ContainsKey(tableName))
                                    continue;
                                string table = Helper.BuildPath( prefixTables, tableName, '.', true );
                                // Each name is joined to the prefix with '.', and the path is
                                // given double-quote delimiters before the DROP TABLE text is
                                // built.
                                table = Helper.AddDelimitersOnPath( table, '.', '"', true );

                                cmd.CommandText = "drop table " + table;
                                try
                                    {
                                    cmd.ExecuteNonQuery();
                                    droppedTables[tableName] = 1;
                                    }
                                catch ( Exception )
                                    {
                                    // A failing drop does not stop the loop; the remaining tables
                                    // are still attempted.
                                    undroppedTables.Add( tableName );
                                    }

                                }
                                if(undroppedTables.Count!=0)
                                    {
                                    // Sends control to the outer catch, which decides whether a
                                    // retry is made.
                                    throw new Exception( "some tables could not be deleted" );
                                    }
                                }
                        break;
                        }
                    catch (Exception )
                        {
                        // Only one retry is made: a second failure is rethrown here and then
                        // swallowed by the outermost catch.
                        if(retryDone)
                            throw;
                        retryDone = true;
                        try
                            {
                            try
                                {
                                // Errors from reopening are ignored, for example when the
                                // connection is already open, and the loop retries anyway.
                                cnx.Open();
                                }
                            catch (Exception )
                                {
                                }
                            continue;
                            }
                        catch (Exception )
                            {
                            break;
                            }
                        }
                }
            catch ( Exception )
                {
                }
            finally
                {
                Clear();
                }
            }
        #endregion

        #region Publi propperties
        /// <summary>
        /// if true cleanup is diabled. (Specifying that table must be keeped)
        /// </summary>
        public bool CleanupDisabled { get; set; }
        #endregion
        }
    }
