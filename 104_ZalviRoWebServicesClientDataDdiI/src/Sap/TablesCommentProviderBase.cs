using ZalviRo.Data;
using ZalviRo.dordelix.Misc;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;
using System;
using System.CodeDom.Compiler;
using System.Data;
using System.Linq;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap {
    /// <summary>
    /// class which provides comments about SAP tables, based on cache for performance
    /// </summary>
    public class TablesCommentProviderBase : ITablesCommentProvider
    {
        /// <summary>
        /// helper used to read and store comments and to query sap metadata
        /// </summary>
        private ICommentsProvidersHelper iCommentsProvidersHelper;

        /// <summary>
        /// cache manager of this class
        /// </summary>
        private ICacheManager cache = null;

        /// <summary>
        /// cache manager of sap function interface of this class
        /// </summary>
        private ICacheManager cacheFunctionInterface = null;

        /// <summary>
        /// unique expiration policy for all this class's cache
        /// </summary>
        private ICacheItemExpiration expiration = new NeverExpired();

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="iCommentsProvidersHelper"></param>
        public TablesCommentProviderBase(ICommentsProvidersHelper iCommentsProvidersHelper)
        {
            this.iCommentsProvidersHelper = iCommentsProvidersHelper;
        }

        /// <summary>
        /// build the cache manager of this class
        /// (singleton design pattern)
        /// </summary>
        /// <returns></returns>
        private ICacheManager getCache()
        {
            if (cache != null)
                return cache;
            var cacheHelper = new Microsoft.Practices.EnterpriseLibrary.Caching.Helpers.CustomCacheHelper();
            // Built once on first use and kept for the life of the instance; later calls return
            // the same manager.
            cacheHelper.CreateCachingConfiguration("myPolicy", 10000, 100, 3, "__tables_comments_cache");
            cache = cacheHelper.CreateCache("myPolicy");
            return cache;
        }

        /// <summary>
        /// build the cache manager for sap function interface
        /// (singleton design pattern)
        /// </summary>
        /// <returns></returns>
        private ICacheManager getFunctionInterfaceCache()
        {
            if (this.cacheFunctionInterface != null)
                return this.cacheFunctionInterface;
            var cacheHelper = new Microsoft.Practices.EnterpriseLibrary.Caching.Helpers.CustomCacheHelper();
            // A separate manager holds the sap function interfaces, scavenged much sooner (3
            // elements, remove 1) because those arrays are larger.
            cacheHelper.CreateCachingConfiguration("myPolicy", 10000, 3, 1, "__RFC_FUNINT_array_cache");
            this.cacheFunctionInterface = cacheHelper.CreateCache("myPolicy");
            return this.cacheFunctionInterface;
        }

        /// <summary>
        /// override ITablesCommentProvider.UpdateTablesComment
        /// </summary>
        /// <param name="tables"></param>
        public void UpdateTablesComment(DataTable tables)
        {
            // get cache manager
            var cacheManager = getCache();

            // update the description column of each row
            foreach (DataRow row in tables.Rows)
            {
                // get table name, with or without its database alias prefix
                string tableName = row[0].ToString();

                // get comments from cache, if not found try to get them from server side tables, finally try to get them from sap metadata
                var comment = (string)cacheManager[tableName];
                // A null from the cache means the table has not been looked up yet; an empty
                // string is cached too, so tables without a comment are not queried again.
                if (comment == null)
                {
                    // Left empty when the lookup below throws, so the failed table is still cached
                    // and the next rows go on.
                    comment = string.Empty;

                    // nor found in cache, try get comments from server side tables
                    try
                    {
                        string name;
                        string tableNameWithoutDelimiters = ZalviRo.Data.Helper.RemoveDelimitersFromPath(tableName);
                        // A null result, not an empty string, means no comment is stored on the
                        // server side and sap metadata must be read.
                        comment = iCommentsProvidersHelper.GetTableComment(tableNameWithoutDelimiters, "E");

                        // when found in server side tables, nothing more to do
                        if (comment == null)
                        {
                            // comments not found in server side table, we have to build them from sap metadata
                            comment = string.Empty;

                            // now have to get the table type (BAPI, Table Or Other)
                            string sapName = null;
                            // The table level decides which sap call gives the comment; sapName
                            // and name are filled here for the switch below.
                            CommentProviderHelperLevelEnum type = iCommentsProvidersHelper.GetTableLevel(tableName, out sapName, out name);
                            // Levels other than BAPI and Table have no comment of their own: the
                            // row is left as it is, nothing is stored or cached for it, and the
                            // next rows go on.
                            if (type != CommentProviderHelperLevelEnum.BAPI && type != CommentProviderHelperLevelEnum.Table)
                                continue;

                            // be ready to retry in case of failure
                            int nTries = getDefaultnTries();

                            // dowhile loop for retries in case of failure
                            do
                            {
                                // exception can occur in number of different sap related actions
                                try
                                {
                                    // if level is BAPI
                                    switch (type)
                                    {
                                        // Only the first function returned is used; an empty array
                                        // throws, which counts as a failed try.
                                        case CommentProviderHelperLevelEnum.BAPI:
                                            // get sap function comment
                                            var functions = iCommentsProvidersHelper.GetFunctions(sapName, "*", "E");
                                            comment = functions[0].STEXT;
                                            break;

                                        // if level is Table
                                        case CommentProviderHelperLevelEnum.Table:

                                            // get sap function's interface comment
                                            var fiCache = getFunctionInterfaceCache();
                                            // Interfaces are cached per sap function name, so
                                            // several tables of the same function cost one sap
                                            // call.
                                            var interfaces = (IRfc_FunInt[])fiCache[sapName];
                                            if (interfaces == null)
                                            {
                                                interfaces = iCommentsProvidersHelper.GetInterfaces(sapName, "E", null);
                                                // Stored only after a successful call, so a failure
                                                // is retried next time rather than cached.
                                                fiCache.Add(sapName, interfaces);
                                            }

                                            // get the interface for sapName function and name table, containing comments about our table in its paramText field
                                            var inter = interfaces.Where(data => data.PARAMETER == name).FirstOrDefault();
                                            if (inter != null)
                                            {
                                                if (inter.PARAMTEXT != null)
                                                    comment = inter.PARAMTEXT + (Converter.EmptyStringIfNull(inter.OPTIONAL).ToUpper() == "X" ? ", Optional" : string.Empty);
                                                // The default value is appended only when it is
                                                // non-empty.
                                                if (inter.DEFAULT != null && inter.DEFAULT != string.Empty)
                                                    comment = comment + ", " + inter.DEFAULT;
                                            }
                                            break;
                                    }

                                    // success
                                    nTries = 0;
                                }
                                catch (Exception exc)
                                {
                                    // sap related exception occurred
                                    comment = string.Empty;

                                    // decrement counter
                                    nTries = manageException(exc, nTries);

                                    // bad exception, we give up
                                    if (nTries <= 0)
                                        throw exc;
                                }
                            } while (nTries > 0);

                            // store values in server side tables
                            iCommentsProvidersHelper.StoreTableComment(tableNameWithoutDelimiters, "E", comment);
                        }
                    }
                    catch (Exception)
                    {
                        // any exception, skipping this one
                    }
                    // Cached forever, whether the comment was found, built or left empty after a
                    // failure.
                    cacheManager.Add(tableName, comment, CacheItemPriority.Normal, null, expiration);
                }

                // place the found comment, maybe an empty string, into the datatable
                row[1] = ZalviRo.Data.Helper.DBNullIfNull(comment);
            }
        }

        /// <summary>
        /// return maximum number of retries in case of sap exception
        /// </summary>
        /// <returns></returns>
        protected virtual int getDefaultnTries()
        {
            // One try means no retry by default; subclasses may return more.
            return 1;
        }

        /// <summary>
        /// handle sap exception
        /// return the new number of retries
        /// </summary>
        /// <param name="ex">exception to handle</param>
        /// <param name="nTries">current number of retries</param>
        /// <returns></returns>
        protected virtual int manageException(Exception ex, int nTries)
        {
            // here we have sap exception, just remove on tries
            return nTries - 1;
        }
    }
}
