/*
 * Fills the comment column of a columns DataTable for an SAP object, picking the source from the
 * level that ICommentsProvidersHelper reports for the table path. At the Parameters level each
 * column's comment comes from the table comment provider, for a path built from the column name.
 * At the other non-Zero levels it comes from a stored column comment, or else from
 * function-interface parameter text or the field texts of the SAP table that types the parameter.
 * Results are kept in a per-instance cache keyed by table and column. Three cache managers are
 * created lazily on first use and kept in fields, and subclasses can change retry behaviour
 * through getDefaultnTries and manageException.
 */
using System;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;
using ZalviRo.Microsoft.Practices.EnterpriseLibrary.Caching.Helpers;
using ZalviRo.Data.Ddi.Common;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap
{
    public class ColumnsCommentProviderBase : IColumnsCommentProvider
    {
        ICommentsProvidersHelper iCommentsProvidersHelper;
        ITablesCommentProvider iTablesCommentProvider;

        public ColumnsCommentProviderBase(
            ICommentsProvidersHelper iCommentsProvidersHelper,
            ITablesCommentProvider iTablesCommentProvider
            )
        {
            this.iCommentsProvidersHelper = iCommentsProvidersHelper;
            this.iTablesCommentProvider = iTablesCommentProvider;
        }

        /// <summary>
        /// provide cache for function interface for tables
        /// </summary>
        /// <returns></returns>
        ICacheManager getCache()
        {
            // Built once per instance; every later call returns the same manager.
            if (null != cache)
                return cache;
            CustomCacheHelper cacheHlp = new CustomCacheHelper();
            // Each getter creates its own CustomCacheHelper and configuration under the name
            // "myPolicy"; this one uses a different storage name from the other two.
            cacheHlp.CreateCachingConfiguration("myPolicy", 10000, 100, 3, "myStorage");
            this.cache = cacheHlp.CreateCache("myPolicy"); ;
            return cache;
        }

        /// <summary>
        /// provide cache for function interface for tables
        /// </summary>
        /// <returns></returns>
        ICacheManager getFunctionInterfaceCache()
        {
            if (null != cacheFunctionInterface)
                return cacheFunctionInterface;
            CustomCacheHelper cacheHlp = new CustomCacheHelper();
            // Same configuration values and storage name as getTableFieldsCache, but the resulting
            // manager is kept in a separate field.
            cacheHlp.CreateCachingConfiguration("myPolicy", 10000, 3, 1, "__RFC_FUNINT_array_cache");
            this.cacheFunctionInterface = cacheHlp.CreateCache("myPolicy"); ;
            return cacheFunctionInterface;
        }

        /// <summary>
        /// provide cache for table fields structure, if possible for R/3.
        /// </summary>
        /// <returns></returns>
        ICacheManager getTableFieldsCache()
        {
            if (null != cacheTableFields)
                return cacheTableFields;
            CustomCacheHelper cacheHlp = new CustomCacheHelper();
            // Holds IRpy_Fiel arrays keyed by table path, separate from the function interface
            // arrays.
            cacheHlp.CreateCachingConfiguration("myPolicy", 10000, 3, 1, "__RFC_FUNINT_array_cache");
            this.cacheTableFields = cacheHlp.CreateCache("myPolicy"); ;
            return cacheTableFields;
        }
        ICacheManager cache;
        ICacheManager cacheFunctionInterface;
        ICacheManager cacheTableFields;
        /// <summary>
        /// Passed for every entry added to the column comment cache, so those entries have no
        /// time-based expiration.
        /// </summary>
        ICacheItemExpiration expiration = new NeverExpired();

        public void UpdateColumnsComment(
            System.Data.DataTable columns,
            string tablePath
            )
        {   // table is used only if is table a realy table, is not part of sap   
            // Set by GetTableLevel; when it is not null, it names the interface parameter to match
            // instead of the column.
            String table;
            // Delimiter-free table path, used as the prefix of each column cache key and as the
            // key of the table fields cache.
            var wtablePath = ZalviRo.Data.Helper.RemoveDelimitersFromPath(tablePath, '.', '\"');
            var cacheHelper = getCache();
            String tablePath2;
            // The level decides the path: Zero gives no comments, Parameters takes comments from
            // the table comment provider, otherwise they are looked up per column.
            CommentProviderHelperLevelEnum level = iCommentsProvidersHelper.GetTableLevel(tablePath, out tablePath2, out table);
            if (CommentProviderHelperLevelEnum.Zero == level)
            {   // nothing more ... no comment: no parameter no field
                return;
            }
            foreach (System.Data.DataRow row in columns.Rows)
            {
                // Column name is taken from index 3; concatenating with String.Empty turns null
                // into an empty string.
                String columnPath = row[3] + String.Empty;
                String comment = String.Empty;
                String columnWithoutDelimiter = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(columnPath, '\"');

                // level is fixed for the whole call, so every row goes through the same branch.
                if (CommentProviderHelperLevelEnum.Parameters == level)
                {
                    // Reassigns the tablePath parameter, but BuildTablePath starts from tablePath2
                    // each time, so one row's path never builds on another's.
                    tablePath = iCommentsProvidersHelper.BuildTablePath(tablePath2, columnWithoutDelimiter);

                    System.Data.DataTable tableComment = ZalviRo.Data.Ddi.Common.Helper.CreateDdiTablesDataTable();
                    // A one-row table holding the path and an empty comment; after
                    // UpdateTablesComment, the comment is read back from column 1 of row 0.
                    tableComment.Rows.Add(new Object[] { tablePath, "" });

                    iTablesCommentProvider.UpdateTablesComment(tableComment);
                    comment = tableComment.Rows[0][1] + String.Empty;
                    Object comment2 = row[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_comment];
                    if (null == comment2)
                        comment2 = String.Empty;
                    else
                    {
                        try
                        {
                            comment2 = comment2.ToString().Trim();
                        }
                        catch
                        {
                            comment2 = String.Empty;
                        }
                    }
                    // A non-empty existing comment is appended after the provider's text. For
                    // example, "Plant" and "from file" give "Plant; from file", and "" and "x"
                    // give "; x".
                    if (String.Empty != (comment2 + String.Empty))
                    {   
                        comment2 = comment + "; " + comment2;   // comment before the comment of ths uddib file                     
                    }
                    else
                        comment2 = comment;
                    row[ZalviRo.Data.Ddi.Common.Helper.DDI_COLUMN_DT_comment] = ZalviRo.Data.Helper.DBNullIfNull(comment2);
                }
                else
                {   // CommentProviderHelperLevelEnum.Column == level
                    //
                    // We have a table and a column for comment
                    //
                    String key = ZalviRo.Data.Helper.BuildPath(wtablePath, columnWithoutDelimiter);
                    // The key is the table path and column name joined by BuildPath. A cached
                    // empty string counts as a hit, so a column without a comment is not looked up
                    // again.
                    comment = (String)cacheHelper[key];
                    if (null == comment)
                    {   // not in cache: compute and update cache
                        comment = String.Empty;
                        try
                        {
                            // With the defaults, the first failure makes manageException return 0,
                            // so the exception is rethrown. The outer catch then swallows it,
                            // StoreColumnComment is skipped, and an empty comment is cached.
                            int nTries = getDefaultnTries();
                            do
                            {
                                try
                                {
                                    wtablePath = ZalviRo.Data.Helper.RemoveDelimitersFromPath(tablePath, '.', '\"');
                                    //
                                    // Can filter on table ! regarding the call to iCommentsProvidersHelper.StoreColumnComment
                                    // 
                                    comment = iCommentsProvidersHelper.GetColumnComment(key, "E");
                                    // A stored comment, even an empty one, ends the loop, and
                                    // StoreColumnComment still runs with it afterwards. Null means
                                    // nothing is stored, so the interfaces are consulted.
                                    if (null != comment)
                                        break;  // do ONLY once

                                    comment = String.Empty;
                                    var cacheParamInterface = getFunctionInterfaceCache();
                                    // Interfaces are cached per tablePath2, so all columns of the
                                    // same object share one GetInterfaces call.
                                    var arrayOfiRfc_FunInt = cacheParamInterface[tablePath2] as IRfc_FunInt[];
                                    if (null == arrayOfiRfc_FunInt)
                                    {
                                        arrayOfiRfc_FunInt = iCommentsProvidersHelper.GetInterfaces(tablePath2, "E", null);
                                        cacheParamInterface.Add(tablePath2, arrayOfiRfc_FunInt);
                                    }
                                    // Matches the parameter named by table when GetTableLevel
                                    // returned one, otherwise the column name itself.
                                    var field = arrayOfiRfc_FunInt.Select(data => data).Where(data => data.PARAMETER == (table == null ? columnWithoutDelimiter : table)).FirstOrDefault();
                                    if (null != field)
                                    {   // if parameter find in parameter interface
                                        // EXID "u" with a TABNAME means the parameter is typed by
                                        // an SAP table, so the text comes from that table's
                                        // fields; any other matched parameter uses its PARAMTEXT.
                                        if ("u" == (ZalviRo.dordelix.Misc.Converter.EmptyStringIfNull(field.EXID) + String.Empty) && null != field.TABNAME)
                                        {   // if u : table type => type of sap table
                                            var fieldsCache = getTableFieldsCache();
                                            // Field arrays are cached under wtablePath, not under
                                            // TABNAME.
                                            var arrayIRpy_Fiel = fieldsCache[wtablePath] as IRpy_Fiel[];
                                            if (null == arrayIRpy_Fiel)
                                            {
                                                arrayIRpy_Fiel = iCommentsProvidersHelper.ReadTable(field.TABNAME, "E");
                                                fieldsCache.Add(wtablePath, arrayIRpy_Fiel);
                                            }
                                            if (null != arrayIRpy_Fiel)
                                            {
                                                var field2 = arrayIRpy_Fiel.Where(data => data.FIELDNAME == columnWithoutDelimiter).FirstOrDefault();
                                                if (null != field2)
                                                {
                                                    // Texts are tried in the order DDTEXT, SCRTEXT_L,
                                                    // SCRTEXT_M, SCRTEXT_S, and the first non-empty one
                                                    // is kept. If all are null or empty, the comment is
                                                    // empty.
                                                    comment = field2.DDTEXT;
                                                    if (null == comment || String.Empty == comment)
                                                    {
                                                        comment = field2.SCRTEXT_L;
                                                        if (null == comment || String.Empty == comment)
                                                        {
                                                            comment = field2.SCRTEXT_M;
                                                            if (null == comment || String.Empty == comment)
                                                            {
                                                                comment = field2.SCRTEXT_S;
                                                                if (null == comment || String.Empty == comment)
                                                                {
                                                                    comment = String.Empty;
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        else
                                        {   // we can provide help only from function or table => we take function parameters
                                            comment = field.PARAMTEXT;
                                        }
                                    }
                                    // A completed pass ends the loop whatever tries remain; an
                                    // unmatched parameter leaves the comment empty.
                                    nTries = 0;
                                }
                                catch (Exception e1)
                                {
                                    comment = String.Empty;
                                    // Gets the remaining tries. A subclass that returns a positive
                                    // count makes the loop restart from the stored-comment lookup.
                                    nTries = manageException(e1, nTries);
                                    if (0 >= nTries)
                                        throw e1;
                                }
                            } while (nTries > 0);
                            iCommentsProvidersHelper.StoreColumnComment(key, "E", comment);                         
                        }
                        catch (Exception)
                        {
                        }
                        // Reached after success and after a swallowed failure alike, so an empty
                        // comment from a failure is cached too.
                        cacheHelper.Add(key, comment, CacheItemPriority.Normal, null, expiration);
                    }
                    // Here the existing comment is read from index 4, whereas the Parameters
                    // branch reads it by the DDI_COLUMN_DT_comment name.
                    Object comment2 = row[4];
                    if (null == comment2)
                        comment2 = String.Empty;
                    else
                    {
                        try
                        {
                            comment2 = comment2.ToString().Trim();
                        }
                        catch
                        {
                            comment2 = String.Empty;
                        }
                    }
                    // The separator is added only when the looked-up comment is non-empty. For
                    // example, "" and "x" give "x", while "A" and "x" give "A; x".
                    if (String.Empty == (comment2 + String.Empty))
                        comment2 = comment;
                    else
                        comment2 = comment + (String.Empty == comment ? String.Empty : "; ") + (comment2 + String.Empty);
                    row[4] = ZalviRo.Data.Helper.DBNullIfNull(comment2);
                }
            }
        }

        /// <summary>
        /// One attempt by default.
        /// </summary>
        protected virtual int getDefaultnTries()
        {
            return 1;
        }
        /// <summary>
        /// The default subtracts one try, and the caller rethrows once the result is zero or less.
        /// </summary>
        protected virtual int manageException(Exception ex, int nTries)
        {           
            return --nTries;
        }
    }
}
