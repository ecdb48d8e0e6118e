/*
 * Lists info areas as artificial catalog levels below a mask path. TablesBrowser.GetTables splits
 * the mask into a parent path and a name pattern. It then checks the catalog cache and, when
 * nothing is cached, reads the info areas for the parent through the connection's InfoAreaBrowser.
 * Areas whose names match the pattern become quoted path entries, and the resulting list is stored
 * in the cache before it is returned. TablesBrowserFactory hands its provider and options to a new
 * TablesBrowser on each call.
 */
using System;
using System.Linq;

using Tuple = System.Tuple;
using DataTable = System.Data.DataTable;
using DataRow = System.Data.DataRow;

using Collections = ZalviRo.Data.Catalog.Generic;

using ZalviRo.Data.Catalog.Generic;
using ZalviRo.Data.Catalog.Generic.ArtificialLevel;

using ggoZalviRoStrings = ZalviRo.dordelix.Strings;

using ZalviRo.Sap.Client.Data.Catalog.Caching;

namespace ZalviRo.Sap.Client.Data.InfoAreas.Catalog
{
    class TablesBrowser<TIOneTableDefinition>
        : Collections.ITablesBrowser
        where TIOneTableDefinition : Collections.IOneTableDefinitionImplBase, new()
    {
        R3connectionProvider r3ConnectionProvider;
        ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options;

        public Collections.ITablesDefinitionCache DefinitionsCache
        {
            get;
            set;
        }

        R3connection cnx
        {
            get { return r3ConnectionProvider.GetCnx(); }
        }

        ZalviRo.Sap.Client.Data.D7Sql.IArgumentsHelperImpl argumentHlp = new ZalviRo.Sap.Client.Data.D7Sql.IArgumentsHelperImpl();

        public TablesBrowser(IR3connectionProvider cnxProvider, ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options)
        {
            r3ConnectionProvider = new R3connectionProvider(cnxProvider);
            this.options = options;
        }

        public ZalviRo.Data.Catalog.Generic.ITablesList GetTables(string mask)
        {
          ZalviRo.Data.Catalog.Generic.ITablesListImpl localTables = new ZalviRo.Data.Catalog.Generic.ITablesListImpl();

          // The cache helper is built from the mask as passed in, before ProcessMask rewrites it.
          Helper<ZalviRo.Data.Catalog.Generic.ITablesList> cacheHelper = new Helper<ZalviRo.Data.Catalog.Generic.ITablesList>(cnx.CatalogCache, options, mask);

          // separate last path component
          string lastComponent;
          string[] components;
          int iComponent;
          mask = Collections.Helper.ProcessMask(mask, out lastComponent, out components, out iComponent);

          // With no parent component, all areas are read (empty mask) and components[0] serves as
          // the name pattern.
          if(iComponent == 0)
          {
            mask = string.Empty;
            lastComponent = components[0];
          }
          else
          {
            string originalLastComponentName = components[iComponent - 1];
            // A last component that holds a wildcard or is empty becomes the pattern and is
            // removed from the parent path. An empty one matches everything as "*". For example,
            // components ["AREA", "X*"] with iComponent 2 give pattern "X*" and leave iComponent
            // at 1.
            if (originalLastComponentName.Contains('*') || originalLastComponentName.Contains('?') || originalLastComponentName == string.Empty)
            {
              if (originalLastComponentName == string.Empty)
              {
                originalLastComponentName = "*";
              }
              lastComponent = originalLastComponentName;
              components[iComponent - 1] = string.Empty;
              --iComponent;            
            }

            // The component just before iComponent, with quotes removed, is the parent area passed
            // to GetAreas. When none is left, the mask becomes empty.
            if (iComponent >= 1)
            {
              mask = ZalviRo.Data.Helper.RemoveDelimiterIfNeeded(
                                          components[iComponent - 1], '\"');
            }
            else
            {
              mask = string.Empty;
            }
          }

            // let's see if its in cache
            Collections.ITablesList targets = cacheHelper.GetCachedData(ZalviRo.Sap.Client.Data.Catalog.OptionsEnum.CacheInfoAreaList);
            if (targets != null)
            {
                return targets;
            }

            // read infoareas
            DataTable tbl = cnx.InfoAreaBrowser.GetAreas(mask);
            for (int i = 0; i < tbl.Rows.Count; ++i)
            {
              DataRow row = tbl.Rows[i];

              string infoAreaName = row["INFOAREA"].ToString();

              // Only areas whose INFOAREA value matches the pattern are kept.
              if (ggoZalviRoStrings.Helper.Like(infoAreaName, lastComponent))
              {
                infoAreaName = ZalviRo.Data.Helper.AddDelimiter(infoAreaName, '\"');
                string comment = ggoZalviRoStrings.Helper.EmptyIfNull(row["COMMENT"], false);
                // The path is the first iComponent components joined by '.' followed by the quoted
                // area name.
                string path = ZalviRo.Data.Helper.BuildPath(components, 0, iComponent, '.');
                path = ZalviRo.Data.Helper.BuildPath(path, infoAreaName, '.');

                localTables.Add(
                  Collections.Helper.CreateNewOneTableDefinition<TIOneTableDefinition>(ZalviRo.Sap.Client.Data.Catalog.TableTypeEnum.InfoAreaArtificialLevel, path, comment));

              }
            }

            // The list is stored even when no area matched.
            cacheHelper.SetData(localTables);


            return localTables;
        }

        /// <summary>
        /// Unlike the entries built in GetTables, which are InfoAreaArtificialLevel, this creates
        /// definitions of the plain Table type.
        /// </summary>
        ZalviRo.Data.Catalog.Generic.IOneTableDefinition createNewOneTableDefinition(string path, string comment)
        {
            return ZalviRo.Data.Catalog.Generic.Helper.CreateNewOneTableDefinition<TIOneTableDefinition>(ZalviRo.Data.Catalog.Generic.TableTypeEnum.Table, path, comment);
        }
    }

    public class TablesBrowserFactory<TIOneTableDefinition>
        : ISubLevelTablesBrowserFactory, ISubLevelTablesBrowserFactory<LevelDefinition>
        where TIOneTableDefinition : Collections.IOneTableDefinitionImplBase, new()
    {
        IR3connectionProvider cnxProvider;
        ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options;

        public TablesBrowserFactory(IR3connectionProvider cnxProvider, ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options)
        {
            this.cnxProvider = cnxProvider;
            this.options = options;
        }

        public Collections.ITablesBrowser GetTablesBrowser()
        {
            // Each call returns a new browser with the factory's provider and options.
            return new TablesBrowser<TIOneTableDefinition>(cnxProvider, options);
        }
    }
}
