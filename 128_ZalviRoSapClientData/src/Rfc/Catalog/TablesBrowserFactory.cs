/*
 * Keeps the connection provider, RFC name list and options, and builds a new TablesBrowser for the
 * chosen definition type on each GetTablesBrowser call. The browser constructor resolves function
 * objects on the connection, so that work is repeated for every browser handed out.
 */
namespace ZalviRo.Sap.Client.Data.Rfc.Catalog
{
    using System.Collections.Generic;
    using ZalviRo.Data.Catalog.Generic;
    using ZalviRo.Data.Catalog.Generic.ArtificialLevel;
    using ZalviRo.Sap.Client.Data.Catalog;

    public class TablesBrowserFactory<TIOneTableDefinition> : ISubLevelTablesBrowserFactory, ISubLevelTablesBrowserFactory<LevelDefinition> where TIOneTableDefinition : IOneTableDefinitionImplBase, new()
    {
        IR3connectionProvider cnxProvider;
        IList<string> rfcList;
        OptionsEnum options;

        public TablesBrowserFactory(IR3connectionProvider cnxProvider, IList<string> rfcList, OptionsEnum options)
        {
            this.cnxProvider = cnxProvider;
            this.rfcList = rfcList;
            this.options = options;
        }

        public ITablesBrowser GetTablesBrowser()
        {
            // Each call builds a separate browser; browsers share only the provider, list and
            // options given here.
            return new TablesBrowser<TIOneTableDefinition>(cnxProvider, rfcList, options);
        }
    }
}
