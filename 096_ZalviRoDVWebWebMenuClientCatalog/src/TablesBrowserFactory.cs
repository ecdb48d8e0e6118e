/*
 * Produces table browsers for a WebMenu connection. The constructor stores the connection
 * provider, options and menu-items helper. Each GetTablesBrowser call builds a new TablesBrowser
 * over those same three objects, with the table definition type taken from the factory's type
 * parameter.
 */
using ZalviRo.Data.Catalog.Generic;
using ZalviRo.Data.Catalog.Generic.ArtificialLevel;

namespace ZalviRo.DVWeb.WebMenu.Client.Catalog
{
    /// <summary>
    /// Factory class that produces a ITablesBrowser.
    /// </summary>
    public class TablesBrowserFactory<TIOneTableDefinition> : ISubLevelTablesBrowserFactory, ISubLevelTablesBrowserFactory<LevelDefinition>
        where TIOneTableDefinition : IOneTableDefinitionImplBase, new()
    {
        private IWMUConnectionProvider wmuConnectionProvider;
        private OptionsEnum options;
        private IMenuItemsHelper menuItemsHelper;

        public TablesBrowserFactory(IWMUConnectionProvider wmuConnectionProvider, OptionsEnum options,
            IMenuItemsHelper menuItemsHelper)
        {
            this.wmuConnectionProvider = wmuConnectionProvider;
            this.options = options;
            this.menuItemsHelper = menuItemsHelper;
        }

        /// <summary>
        /// Returns an instance of ITablesBrowser.
        /// </summary>
        /// <returns></returns>
        public ITablesBrowser GetTablesBrowser()
        {
            // Nothing is cached here, and each new browser reads the connection's definitions
            // cache in its constructor. Every browser from one factory still shares the same
            // provider and helper instances.
            return new TablesBrowser<TIOneTableDefinition>(wmuConnectionProvider, options, menuItemsHelper);
        }
    }
}
