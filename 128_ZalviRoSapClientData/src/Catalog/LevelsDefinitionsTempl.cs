/*
 * Builds the artificial top levels of the SAP catalog: Cubes, Queries, a hidden second Queries
 * entry and RFC. Each level pairs a LevelDefinition with factories that browse its tables, browse
 * its columns and extract its data. Both constructors first set the base parent (null or given)
 * and then call init, which reads the option flags, builds the level list and appends it to this
 * collection. The generic parameters choose the definition types used by the Queries and RFC
 * browsers, while the Cubes level always uses the fixed Impl types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZalviRo.Sap.Client.Data.Cubes;
using ZalviRo.Sap.Client.Data.Queries;
using ZalviRo.D7Sql.Arguments.Execute.Generic;
using ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel;
using ZalviRo.Data.Catalog;
using ZalviRo.Sap.Client.Data.Rfc;
using ZalviRo.Data.Catalog.Generic;
using ZalviRo.Data.Catalog.Generic.ArtificialLevel;

using ZalviRo.Sap.Client.Data.Cubes.Catalog;    // just for cubes !!

namespace ZalviRo.Sap.Client.Data.Catalog
{
    public class LevelsDefinitionsTempl<TIOneTableDefinition, TIOneColumnDefinition> : ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel.LevelsDefinitions
        where TIOneTableDefinition : ZalviRo.Data.Catalog.Generic.IOneTableDefinitionImplBase, new()
        where TIOneColumnDefinition : ZalviRo.Data.Catalog.Generic.IOneColumnDefinitionImplBase, new()
    {
        #region private / constructor

        /// <summary>
        /// Runs after the base constructor has set the parent, because every LevelDefinition and
        /// DataFactory created here is handed this instance.
        /// </summary>
        void init(IR3connectionProvider r3ConnectionProvider, OptionsEnum options, IList<String> rfcList, Sap.Client.Data.Extract.IDataEnv iDataEnv)
        {
            // The Cubes level exists only when the ShowCubes bit is set. Without it init adds
            // three levels; with it, four, with Cubes first.
            bool showCubes = 0 != (options & OptionsEnum.ShowCubes);

            // The same instance viewed as the generic ILevelsDefinitions, passed to each
            // LevelDefinition as its owner.
            var parent_CAST_TO_ILevelsDecription = (ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelsDefinitions)this;

            // Levels are gathered here first and then appended with one AddRange, so their order
            // in the collection is the order of the Add calls below.
            IList<ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelDefinition> lst = new List<ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelDefinition>();

            if (showCubes)
            {
                // Unlike the other levels, the Cubes browsers use IOneTableDefinitionImpl and
                // IOneColumnDefinitionImpl rather than the type parameters.
                lst.Add(
                        new ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel.LevelDefinition(TableTypeEnum.CubesArtificialLevel, parent_CAST_TO_ILevelsDecription)
                        {
                            Name = "Cubes",
                            Description = "Sap Cubes and Cube Queries (BEx)",
                            SubLevelTablesBrowserFactory = new ZalviRo.Sap.Client.Data.Cubes.Catalog.TablesBrowserFactory<ZalviRo.Data.Catalog.Generic.IOneTableDefinitionImpl>(r3ConnectionProvider, options),
                            SubLevelColumnsBrowserFactory = new ZalviRo.Sap.Client.Data.Cubes.Catalog.ColumnsBrowserFactory<ZalviRo.Data.Catalog.Generic.IOneColumnDefinitionImpl>(r3ConnectionProvider, options),
                            SubLevelExtractDataFactory = new ZalviRo.Sap.Client.Data.Extract.DataFactory(this, r3ConnectionProvider, options, iDataEnv)
                        }
                      );
            }

            lst.Add(
                    new ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel.LevelDefinition(TableTypeEnum.QueryArtificialLevel, parent_CAST_TO_ILevelsDecription)
                    {
                        Name = "Queries",
                        Description = "SAP Queries (SQ01)",
                        SubLevelTablesBrowserFactory = new ZalviRo.Sap.Client.Data.Queries.Catalog.TablesBrowserFactory<TIOneTableDefinition>(r3ConnectionProvider, options),
                        SubLevelColumnsBrowserFactory = new ZalviRo.Sap.Client.Data.Queries.Catalog.ColumnsBrowserFactory<TIOneColumnDefinition>(r3ConnectionProvider, options),
                        SubLevelExtractDataFactory = new ZalviRo.Sap.Client.Data.Extract.DataFactory(this, r3ConnectionProvider, options, iDataEnv)
                    }
                  );

            // Same level type, description and factory kinds as the visible Queries level, but
            // named "Queries!" and flagged Hidden; it gets its own new factory instances.
            lst.Add(
                    new ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel.LevelDefinition(TableTypeEnum.QueryArtificialLevel, parent_CAST_TO_ILevelsDecription)
                    {
                        Name = "Queries!",
                        Description = "SAP Queries (SQ01)",
                        SubLevelTablesBrowserFactory = new ZalviRo.Sap.Client.Data.Queries.Catalog.TablesBrowserFactory<TIOneTableDefinition>(r3ConnectionProvider, options),
                        SubLevelColumnsBrowserFactory = new ZalviRo.Sap.Client.Data.Queries.Catalog.ColumnsBrowserFactory<TIOneColumnDefinition>(r3ConnectionProvider, options),
                        SubLevelExtractDataFactory = new Sap.Client.Data.Extract.DataFactory(this, r3ConnectionProvider, options, iDataEnv),
                        Hidden = true
                    }
                   );


            // Only the RFC tables browser receives rfcList; its columns browser gets just the
            // connection provider and options.
            lst.Add(
                    new ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel.LevelDefinition(TableTypeEnum.RfcArtificialLevel, parent_CAST_TO_ILevelsDecription)
                    {
                        Name = "RFC",
                        Description = "RFC and BAPI",
                        SubLevelTablesBrowserFactory = new ZalviRo.Sap.Client.Data.Rfc.Catalog.TablesBrowserFactory<TIOneTableDefinition>(r3ConnectionProvider, rfcList, options),
                        SubLevelColumnsBrowserFactory = new ZalviRo.Sap.Client.Data.Rfc.Catalog.ColumnsBrowserFactory<TIOneColumnDefinition>(r3ConnectionProvider, options),
                        SubLevelExtractDataFactory = new Sap.Client.Data.Extract.DataFactory(this, r3ConnectionProvider, options, iDataEnv)
                    }
                  );

            // Appends after whatever the collection already holds, keeping the list order.
            this.AddRange(lst.ToArray());
        }

        #endregion private / constructor

        #region Constructor

        /// <summary>
        /// Root variant: the base receives null as its parent.
        /// </summary>
        public LevelsDefinitionsTempl(IR3connectionProvider r3ConnectionProvider, OptionsEnum options, IList<String> rfcList, Sap.Client.Data.Extract.IDataEnv iDataEnv)
            : base(null)
        {
            init(r3ConnectionProvider, options, rfcList, iDataEnv);
        }

        /// <summary>
        /// Nested variant: the levels are placed under the supplied parent.
        /// </summary>
        public LevelsDefinitionsTempl(ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelsDefinitions parent, IR3connectionProvider r3ConnectionProvider, OptionsEnum options, IList<String> rfcList, ZalviRo.Sap.Client.Data.Extract.IDataEnv iDataEnv)
            : base(parent)
        {
            init(r3ConnectionProvider, options, rfcList, iDataEnv);
        }

        #endregion Constructor
    }
}
