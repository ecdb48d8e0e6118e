/*
 * Base for table browsers that create definitions of a chosen concrete type and can record listed
 * tables in a definitions cache owned by the browser. Derived browsers supply GetTables and can
 * pass its result to storeDefinitions, so later path lookups hit the cache.
 */
namespace ZalviRo.Data.Catalog.Generic
{
    using System;
    using System.Data.SqlClient;
    using System.IO;

    using ZalviRo.dordelix.Arrays;
    using ZalviRo.dordelix.Misc;
    using ZalviRo.dordelix.Strings;


    public class TablesBrowserBase<TIOneTableDefinition> : ITablesBrowser
       where TIOneTableDefinition : IOneTableDefinitionImplBase, new()
    {
        #region Properties

        /// <summary>
        /// Cache mechanish adopted is to store the definitions...
        /// </summary>
        public ITablesDefinitionCache DefinitionsCache { get; set; }

        #endregion
        #region C'tor
        /// <summary>
        /// The cache exists only when enabled; otherwise DefinitionsCache stays null and
        /// storeDefinitions does nothing.
        /// </summary>
        private void init(Boolean enableDefinitionsCache)
        {
            if (enableDefinitionsCache)
                DefinitionsCache = new ITablesDefinitionCacheImpl();
        }

        public TablesBrowserBase(Boolean enableDefinitionsCache)
        {
            init(enableDefinitionsCache);
        }

        /// <summary>
        /// The parameterless constructor enables the cache.
        /// </summary>
        public TablesBrowserBase()
        {
            init(true);
        }
        #endregion

        #region Api
        public virtual ITablesList GetTables(string mask)
        {
            throw new NotImplementedException();
        }
        #endregion

        #region Implementation

        protected void storeDefinitions(ITablesList ret)
        {
            if (DefinitionsCache != null)
            {
                // Each table is keyed by its Path, so a later table with the same path replaces
                // the earlier entry.
                foreach (IOneTableDefinition otd in ret)
                    DefinitionsCache.StoreTableDefinition(otd.Path, otd);
            }
        }

        protected IOneTableDefinition createNewOneTableDefinition(Enum type, String path, String comment)
        {
            TIOneTableDefinition oneTable = new TIOneTableDefinition();
            oneTable.Type = type;
            oneTable.Path = path;
            oneTable.Comment = comment;
            return oneTable;
        }

        /// <summary>
        /// Tables created without an explicit kind are given TableTypeEnum.ArtificialLevel.
        /// </summary>
        protected IOneTableDefinition createNewOneTableDefinition(String path, String comment)
        {
            return createNewOneTableDefinition(
                TableTypeEnum.ArtificialLevel
                , path, comment);
        }
        #endregion
    }
}
