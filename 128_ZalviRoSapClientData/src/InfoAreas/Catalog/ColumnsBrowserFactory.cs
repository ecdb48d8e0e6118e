/*
 * Supplies column browsers for the info-area level. The factory keeps a connection provider and
 * options and hands them to a new ColumnsBrowser on every GetColumnsBrowser call. GetColumns
 * ignores the table it is given and returns a new, empty column list, so no columns are listed for
 * objects at this level.
 */
using System;

using Enum = System.Enum;

using Collections = ZalviRo.Data.Catalog.Generic;

using ZalviRo.Data.Catalog.Generic.ArtificialLevel;

namespace ZalviRo.Sap.Client.Data.InfoAreas.Catalog
{
    class ColumnsBrowser<TIOneColumnDefinition>
        : ZalviRo.Data.Catalog.Generic.IColumnsBrowser
        where TIOneColumnDefinition : Collections.IOneColumnDefinitionImplBase, new()
    {
        /// <summary>
        /// The caller's provider is wrapped, and cnx asks the wrapper each time it is read.
        /// </summary>
        R3connectionProvider r3ConnectionProvider;
        ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options;

        R3connection cnx
        {
            get { return r3ConnectionProvider.GetCnx(); }
        }

        public ColumnsBrowser(IR3connectionProvider cnxProvider, ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options)
        {
            r3ConnectionProvider = new R3connectionProvider(cnxProvider);
            this.options = options;
        }

        /// <summary>
        /// The table argument is not read; each call returns a fresh empty list.
        /// </summary>
        public ZalviRo.Data.Catalog.Generic.IColumnsList GetColumns(Collections.IOneTableDefinition table)
        {
            Collections.IColumnsListImpl colsList = new Collections.IColumnsListImpl();
            return colsList;
        }
    }

    public class ColumnsBrowserFactory<TIOneColumnDefinition>
        : ISubLevelColumnsBrowserFactory, ISubLevelColumnsBrowserFactory<LevelDefinition>
        where TIOneColumnDefinition : Collections.IOneColumnDefinitionImplBase, new()
    {
        IR3connectionProvider cnxProvider;
        ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options;

        public ColumnsBrowserFactory(IR3connectionProvider cnxProvider, ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options)
        {
            this.cnxProvider = cnxProvider;
            this.options = options;
        }

        public Collections.IColumnsBrowser GetColumnsBrowser()
        {
            // A new browser is built on every call; nothing is shared between browsers.
            return new ColumnsBrowser<TIOneColumnDefinition>(cnxProvider, options);
        }
    }
}
