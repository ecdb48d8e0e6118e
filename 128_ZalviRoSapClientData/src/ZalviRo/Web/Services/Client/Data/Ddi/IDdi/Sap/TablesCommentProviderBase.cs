/*
 * Fills the comment column of a table listing by trying three sources in turn. An in-memory cache
 * keyed by the raw path answers first. On a miss, the helper's stored comment for the
 * delimiter-stripped path in language "E" is tried. If none is stored, the path's level picks a
 * live lookup, either a function's text or a function-interface parameter's text, and the result
 * is stored back through the helper. Interface arrays are cached per function name, and subclasses
 * set the retry count through getDefaultnTries and manageException.
 */
using System;
using System.Linq;
using ZalviRo.dordelix.Misc;
using ZalviRo.Sap.Client.Data;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using ZalviRo.Microsoft.Practices.EnterpriseLibrary.Caching.Helpers;
using ZalviRo.Data;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Sap
{
    public class TablesCommentProviderBase : ITablesCommentProvider
    {
        ICommentsProvidersHelper iCommentsProvidersHelper;
        ICacheManager cache;
        ICacheManager cacheFunctionInterface;

        /// <summary>
        /// Under NeverExpired, an entry is reused by later calls without asking the helper again,
        /// and this includes empty strings left by failed lookups.
        /// </summary>
        ICacheItemExpiration expiration = new global::Microsoft.Practices.EnterpriseLibrary.Caching.Expirations.NeverExpired ();
        
        public TablesCommentProviderBase (ICommentsProvidersHelper iCommentsProvidersHelper)
        {
            this.iCommentsProvidersHelper = iCommentsProvidersHelper;
        }
        /// <summary>
        /// Created on first use and then kept for the life of the instance; the interface cache
        /// below uses the same policy name with other settings.
        /// </summary>
        ICacheManager getCache ()
        {
            if (cache != null) 
                return cache;

            CustomCacheHelper cacheHelper = new CustomCacheHelper();
            cacheHelper.CreateCachingConfiguration (
                    "myPolicy",
                    10000,
                    100,
                    3,
                    "__tables_comments_cache");
            cache = cacheHelper.CreateCache ( "myPolicy" );

            return cache;
        }
        ICacheManager getFunctionInterfaceCache ()
        {
            if (cacheFunctionInterface != null) 
                return cacheFunctionInterface;

            CustomCacheHelper cacheHelper = new CustomCacheHelper();
            cacheHelper.CreateCachingConfiguration (
                    "myPolicy",
                    10000,
                    3,
                    1,
                    "__RFC_FUNINT_array_cache");
            cacheFunctionInterface = cacheHelper.CreateCache ( "myPolicy" );

            return cacheFunctionInterface;
        }
        public void UpdateTablesComment ( System.Data.DataTable tables )
        {
			var cache = getCache();
			
            foreach ( System.Data.DataRow row in tables.Rows ) {
                string path = row [ 0 ].ToString ();
                // Entries are keyed by the raw path, delimiters included, and only a null result
                // counts as a miss.
                string value = ( string ) cache [ path ];

                if ( value == null ) {

                    value = string.Empty;

                    try {
                        string table;

                        // The stored-comment lookup and StoreTableComment use this stripped path,
                        // while GetTableLevel below gets the raw one.
                        string vPath = ZalviRo.Data.Helper.RemoveDelimitersFromPath ( path, '.', '"' );

                        value = iCommentsProvidersHelper.GetTableComment ( vPath, "E" );

                        if ( value == null ) {

                            value = string.Empty;

                            // aquire the name of the rfc and the name of table parameters
                            string rfcname;
                            CommentProviderHelperLevelEnum level = iCommentsProvidersHelper.GetTableLevel ( path, out rfcname, out table );
                            // Levels other than BAPI and Table have no comment of their own: the
                            // row is left as it is, nothing is stored or cached for it, and the
                            // next rows go on.
                            if ( level != CommentProviderHelperLevelEnum.BAPI && level != CommentProviderHelperLevelEnum.Table )
                                continue;
                            // With the defaults the loop runs once: getDefaultnTries gives 1, and
                            // a single failure makes manageException return 0, which rethrows.
                            int nTries = getDefaultnTries ();

                            do {
                                try {

                                    // Any exception in here, such as an index error from an empty
                                    // GetFunctions array, goes to the catch below.
                                    switch ( level ) {

                                        // If the level is BAPI there is no table and no table parameter 
                                        case CommentProviderHelperLevelEnum.BAPI:
                                         {
                                             // the name returned by GetTableLevel is in reality the name of the bapi
                                             value = iCommentsProvidersHelper.GetFunctions ( rfcname, "*", "E" ) [ 0 ].STEXT;
                                             break;
                                         }

                                         // If the level is Table the information are in the function interface table
                                     case CommentProviderHelperLevelEnum.Table:
                                         {
                                             // get this infos from the cache of functioninterface

                                             ICacheManager cacheFunctionInterface = getFunctionInterfaceCache ();

                                             // The key is the function name only, with language
                                             // fixed to "E", so every table of one function shares
                                             // one GetInterfaces call.
                                             IRfc_FunInt [] rowsInFunctionInterface = ( IRfc_FunInt [] ) cacheFunctionInterface [ rfcname ];
                                             if ( rowsInFunctionInterface == null ) {
                                                 rowsInFunctionInterface = iCommentsProvidersHelper.GetInterfaces ( rfcname, "E", null );
                                                 cacheFunctionInterface.Add ( rfcname, rowsInFunctionInterface );
                                             }

                                             // Only the first parameter whose PARAMETER equals the
                                             // table name counts; if none matches, the value stays
                                             // empty.
                                             var vv = rowsInFunctionInterface.Where ( data => data.PARAMETER == table );
                                             IRfc_FunInt interfaceRow = vv.FirstOrDefault ();

                                             if ( interfaceRow != null ) {

                                                 // With PARAMTEXT "Items", OPTIONAL "x" and DEFAULT
                                                 // "10", the value becomes "Items, Optional, 10".
                                                 if ( interfaceRow.PARAMTEXT != null )
                                                     value = interfaceRow.PARAMTEXT + ( Converter.EmptyStringIfNull ( interfaceRow.OPTIONAL ).ToUpper () == "X" ? ", Optional" : string.Empty );

                                                 if ( interfaceRow.DEFAULT != null && interfaceRow.DEFAULT != string.Empty )
                                                     value += ", " + interfaceRow.DEFAULT;
                                             }
                                             break;
                                         }
                                }

                                    nTries = 0;
                                }
                                catch ( Exception ex ) {
                                    // A failed attempt discards any partial value, so a retry
                                    // starts clean and a final failure leaves an empty string.
                                    value = string.Empty;
                                    nTries = manageException ( ex, nTries );

                                    // The outer catch takes the rethrown exception and drops it,
                                    // so the empty value is cached but not stored through the
                                    // helper.
                                    if ( nTries <= 0 )
                                        throw ex;
                                }

                            }
                            while ( nTries > 0 );

                            // Only a completed live lookup reaches this store, so a later
                            // GetTableComment for vPath can return the result.
                            iCommentsProvidersHelper.StoreTableComment ( vPath, "E", value );
                        }
                    }
                    catch ( Exception ) {
                    }

                    // insert the found value in the cache, even if it is null
                    cache.Add (
                        path,
                        value,
                        CacheItemPriority.Normal,
                        null,
                        expiration );
                }

                row[1] = ZalviRo.Data.Helper.DBNullIfNull ( value );
            }

        }
        /// <summary>
        /// Override this to retry. Returning 3 with the default manageException allows three
        /// attempts: the count falls to 2, then 1, then 0 on the third failure, which rethrows.
        /// </summary>
        protected virtual int getDefaultnTries ()
        {
            return 1;
        }
        /// <summary>
        /// Receives the failing exception and the remaining count. A result of 0 or less ends the
        /// loop with a rethrow, and a positive result runs the switch again.
        /// </summary>
        protected virtual int manageException ( Exception ex, int nTries )
        {
            return --nTries;
        }
    }
}
