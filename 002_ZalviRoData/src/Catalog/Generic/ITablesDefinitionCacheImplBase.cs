/*
 * Resolves a dotted table path to its definition by walking the catalog tree. It first looks for
 * the nearest ancestor already in the cache, falls back to matching root tables from the browser,
 * then descends one level at a time through the browser's child lists until the full path matches.
 * Derived classes provide the cache storage, and the search calls their GetTableDefinition and
 * StoreTableDefinition, so a subclass that overrides neither throws NotImplementedException on its
 * first search.
 */
namespace ZalviRo.Data.Catalog.Generic
{
    using System;
    using System.Linq;
    using System.Data.SqlClient;
    using System.IO;

    using ZalviRo.dordelix.Arrays;
    using ZalviRo.dordelix.Misc;
    using ZalviRo.dordelix.Strings;

    public abstract class ITablesDefinitionCacheImplBase : ITablesDefinitionCache
    {

        public IOneTableDefinition SearchOneTableDefinition(string path, ITablesBrowser tablesBrowser, Boolean bThrow, Boolean bStoreInCache)
        {
            IOneTableDefinition
                oneTableDefinitionFound = null;

            // process path
            String[] paths = Data.Helper.SplitPath(path, '.', '"');
            // Matching uses the components with quotes removed, while cache keys are built from
            // the quoted ones.
            String[] pathsWithoutDelimiters = Data.Helper.RemoveDelimiterIfNeeded(paths, '"');

            // searchIdx starts at the last-but-one component index and counts down, so prefixes
            // are tried from the longest to the shortest.
            Int32 searchIdx = paths.Length - 2;
            IOneTableDefinition oneTableBase = null;

            // search for upwards table
            for (; searchIdx >= 0; searchIdx--)
            {
                // search is done from last to 1st
                String pathMinus1 = Data.Helper.BuildPath(paths, 0, searchIdx, '.');
                // Passing a null browser keeps this probe cache-only in
                // ITablesDefinitionCacheImpl, so it does not recurse into a new search.
                oneTableBase = this.GetTableDefinition(pathMinus1, null);

                if (oneTableBase != null)
                    break;
            }

            // With no cached ancestor, the root tables are scanned instead. The first one whose
            // components match the start of the path is either the target, which is returned and
            // cached at once, or the starting ancestor.
            if (searchIdx < 0)
            {
                foreach (IOneTableDefinition otd in tablesBrowser.GetTables(string.Empty))
                {
                    String[] pathsTable1 = Data.Helper.SplitPath(otd.Path, '.', '"');
                    String[] pathsTableWithoutDelimiters1 = Data.Helper.RemoveDelimiterIfNeeded(pathsTable1, '"');
                    if (ZalviRo.dordelix.Arrays.Helper.ArraysPartsEqual(pathsTableWithoutDelimiters1, pathsWithoutDelimiters, 0, pathsTableWithoutDelimiters1.Length - 1))
                    {
                        if (pathsTableWithoutDelimiters1.Length == pathsWithoutDelimiters.Length)
                        {
                            if (bStoreInCache)
                                StoreTableDefinition(path, otd);
                            return otd;
                        }
                        else
                        {
                            oneTableBase = otd;
                            break;
                        }
                    }
                }

            }

            // With neither a cached nor a root ancestor the search fails here, throwing or
            // returning null according to bThrow.
            if (oneTableBase == null)
            {
                if (bThrow)
                    throw new Exception("Unable to find a level named " + path + " or any of its parent");
                else
                    return null;
            }
            else
            {
                String otoFound;
                // Each pass lists the children of the current ancestor and takes the first one
                // whose components match the path's leading components. A full-length match ends
                // the search, and a shorter one becomes the next ancestor. For example, with "A"
                // cached and the path "A.B.C", the children of "A" give "A.B" and the children of
                // "A.B" give "A.B.C".
                do
                {
                    // now find level for 1st level translated as tag...
                    otoFound = oneTableBase.Path;
                    // Cleared here so the loop stops when no child matches.
                    oneTableBase = null;
                    ITablesList levelsFound = tablesBrowser.GetTables(otoFound);
                    if (levelsFound.Count == 0)
                        break;
                    foreach (IOneTableDefinition l in levelsFound)
                    {
                        String[] paths1 = Data.Helper.SplitPath(l.Path, '.', '"');
                        String[] pathsWithoutDelimiters1 = Data.Helper.RemoveDelimiterIfNeeded(paths1, '"');
                        if (ZalviRo.dordelix.Arrays.Helper.ArraysPartsEqual(pathsWithoutDelimiters1, pathsWithoutDelimiters, 0,
                            pathsWithoutDelimiters1.Length - 1))
                        {
                            oneTableBase = l;
                            if (pathsWithoutDelimiters1.Length != pathsWithoutDelimiters.Length) break;
                            oneTableDefinitionFound = l;
                            break;
                        }
                    }
                } while (oneTableDefinitionFound == null && oneTableBase != null);

                // otoFound holds the deepest path reached, and the exception reports it.
                if (oneTableDefinitionFound == null)
                {
                    if (bThrow)
                        throw new ZalviRoDataException("Unable to find a level named " + path + " ; search stopped at " + otoFound,
                                                   ZalviRoDataExceptionEnum.CatalogGenericLevelNotFound);
                }
            }

            // When bThrow is false a null result is stored too, so later cache lookups for this
            // path return null directly.
            if (bStoreInCache)
                StoreTableDefinition(path, oneTableDefinitionFound);

            return oneTableDefinitionFound;
        }

        /// <summary>
        /// Convenience form that throws on failure and always caches the result.
        /// </summary>
        public IOneTableDefinition SearchOneTableDefinition(string path, ITablesBrowser tablesBrowser)
        {
            return SearchOneTableDefinition(path, tablesBrowser, true, true);
        }

        public virtual IOneTableDefinition GetTableDefinition(string path, ITablesBrowser tablesBrowser)
        {
            throw new NotImplementedException();
        }

        public virtual void StoreTableDefinition(string path, IOneTableDefinition oneTableDefinition)
        {
            throw new NotImplementedException();
        }

        public virtual void RemoveTableDefinition(string path)
        {
            throw new NotImplementedException();
        }
    }
}
