using System;
using ERPConnect;
using ERPConnect.BW;
using ERPConnect.Queries;
using ZalviRo.Sap.Client.Data.Cubes;
using ZalviRo.Sap.Client.Data.Catalog;
using ZalviRo.Data.Catalog.Generic;

namespace ZalviRo.Sap.Client.Data.Cubes.Catalog
{
    /// <summary>
    /// Hands out cube table browsers for the cubes artificial level; each call builds a fresh
    /// browser from the connection provider and options captured at construction.
    /// </summary>
    public class TablesBrowserFactory<TIOneTableDefinition> : ZalviRo.Data.Catalog.Generic.ArtificialLevel.ISubLevelTablesBrowserFactory, ZalviRo.Data.Catalog.Generic.ArtificialLevel.ISubLevelTablesBrowserFactory<ZalviRo.Data.Catalog.Generic.ArtificialLevel.LevelDefinition>
        where TIOneTableDefinition : ZalviRo.Data.Catalog.Generic.IOneTableDefinitionImplBase, new()
    {
        #region Constructor
        /// <summary>
        /// Stores the provider and options unchanged; nothing is checked here, so a null provider
        /// only shows up once a browser uses it.
        /// </summary>
        public TablesBrowserFactory(IR3connectionProvider cnxProvider, Data.Catalog.OptionsEnum options)
        {
            this.cnxProvider = cnxProvider;
            this.options = options;
        }
        #endregion Constructor

        #region Methods from ISubLevelTablesBrowserFactory
        /// <summary>
        /// Returns a new browser on every call, so browsers share no state with each other or with
        /// this factory.
        /// </summary>
        public ITablesBrowser GetTablesBrowser()
        {            
            return new TablesBrowser<TIOneTableDefinition>(cnxProvider, options);
        }
        #endregion Methods from ISubLevelTablesBrowserFactory

        private IR3connectionProvider cnxProvider;
        private Data.Catalog.OptionsEnum options;
    }
}

namespace ZalviRo.Sap.Client.Data.Cubes.Catalog
{
    /// <summary>
    /// Variable information for query from BICS
    /// </summary>
    public class VariableInformation
    {
        /// <summary>
        /// provides if this optional or a variable
        /// true => optional, false => variable
        /// </summary>
        public bool Optional { get; set; }

        /// <summary>
        /// provides the selection type
        /// <see cref="ERPConnect.BW.BWVariableSelectionType"/>
        /// </summary>
        public BWVariableSelectionType SelectionType { get; set; }

        /// <summary>
        /// provides the variable type
        /// <see cref="ERPConnect.BW.BWVariableType"/>
        /// </summary>
        public BWVariableType VariableType { get; set; }

        /// <summary>
        /// if the range is of complex, then this contains the range.
        /// </summary>
        public RangeCollection ComplexRanges { get; set; }

        /// <summary>
        /// Referenced dimension if the variable type is of ERPConnect.BW.BWVariableType.CURRENCY_VALUE_TYPE etc.
        /// </summary>
        public String ReferencedDimension { get; set; }
    }
}
