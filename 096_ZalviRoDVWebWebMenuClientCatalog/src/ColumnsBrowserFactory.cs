/*
 * Produces column browsers for a WebMenu connection. The constructor stores the connection
 * provider, options and menu-items helper. Each GetColumnsBrowser call builds a new ColumnsBrowser
 * over those same three objects, with the column definition type taken from the factory's type
 * parameter.
 */
using ZalviRo.Data.Catalog.Generic;
using ZalviRo.Data.Catalog.Generic.ArtificialLevel;

namespace ZalviRo.DVWeb.WebMenu.Client.Catalog
{
    /// <summary>
    /// Factory class that produces a IColumnsBrowser.
    /// </summary>
    public class ColumnsBrowserFactory<TIOneColumnDefinition> : ISubLevelColumnsBrowserFactory, ISubLevelColumnsBrowserFactory<LevelDefinition>
        where TIOneColumnDefinition : IOneColumnDefinitionImplBase, new()
    {
        private IWMUConnectionProvider wmuConnectionProvider;
        private OptionsEnum options;
        private IMenuItemsHelper menuItemsHelper;

        public ColumnsBrowserFactory(IWMUConnectionProvider wmuConnectionProvider, OptionsEnum options,
            IMenuItemsHelper menuItemsHelper)
        {
            this.wmuConnectionProvider = wmuConnectionProvider;
            this.options = options;
            this.menuItemsHelper = menuItemsHelper;
        }

        /// <summary>
        /// Returns an instance of IColumnsBrowser.
        /// </summary>
        /// <returns></returns>
        public IColumnsBrowser GetColumnsBrowser()
        {
            // Nothing is cached, so each call returns a fresh browser. Every browser from one
            // factory still shares the same provider and helper instances.
            return new ColumnsBrowser<TIOneColumnDefinition>(wmuConnectionProvider, options, menuItemsHelper);
        }
    }
}
