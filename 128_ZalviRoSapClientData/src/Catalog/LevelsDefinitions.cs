/*
 * Supplies a concrete catalog level set by fixing LevelsDefinitionsTempl's table and column
 * definition types to IOneTableDefinitionImpl and IOneColumnDefinitionImpl. The base constructor
 * builds every level, and this class keeps its own copy of the options.
 */
using System;
using System.Collections.Generic;
using ZalviRo.Sap.Client.Data.Cubes;
using ZalviRo.Sap.Client.Data.Queries;
using ZalviRo.D7Sql.Arguments.Execute.Generic;
using ZalviRo.D7Sql.Arguments.Execute.Generic.ArtificialLevel;
using ZalviRo.Data.Catalog;
using ZalviRo.Sap.Client.Data.Rfc;
using ZalviRo.Data.Catalog.Generic;
using ZalviRo.Data.Catalog.Generic.ArtificialLevel;

namespace ZalviRo.Sap.Client.Data.Catalog
{
    public class LevelsDefinitions : LevelsDefinitionsTempl<ZalviRo.Data.Catalog.Generic.IOneTableDefinitionImpl, ZalviRo.Data.Catalog.Generic.IOneColumnDefinitionImpl>
    {
        #region Constructor

        /// <summary>
        /// Always chains to the base constructor that takes a parent, so the levels built there
        /// belong to the given parent.
        /// </summary>
        public LevelsDefinitions(ZalviRo.Data.Catalog.Generic.ArtificialLevel.ILevelsDefinitions parent, IR3connectionProvider r3ConnectionProvider, OptionsEnum options, IList<String> rfcList, ZalviRo.Sap.Client.Data.Extract.IDataEnv iDataEnv)
            : base(parent, r3ConnectionProvider, options, rfcList, iDataEnv)
        {
            this.options = options;
        }

        #endregion Constructor

        OptionsEnum options;
    }
}
