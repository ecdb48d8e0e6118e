/*
 * Creates a new ColumnsBrowser on each GetColumnsBrowser call, passing on the connection provider
 * and options fixed at construction; the type argument sets which column definition class the
 * browsers build.
 */
using ZalviRo.Data.Ddi.Common;
using ZalviRo.Data.Catalog.Generic.ArtificialLevel;
using ZalviRo.Data.Catalog.Generic;

namespace ZalviRo.Sap.Client.Data.Queries.Catalog
	{
	public class ColumnsBrowserFactory<TIOneColumnDefinition> : ISubLevelColumnsBrowserFactory, ISubLevelColumnsBrowserFactory<LevelDefinition>
		where TIOneColumnDefinition : IOneColumnDefinitionImplBase, new()
		{   
		IR3connectionProvider cnxProvider;
		ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options;
		bool globalArea => (options & ZalviRo.Sap.Client.Data.Catalog.OptionsEnum.GlobalArea) != 0;

		public ColumnsBrowserFactory(IR3connectionProvider cnxProvider, ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options)
			{
			this.cnxProvider = cnxProvider;
			this.options = options;
			}

		public IColumnsBrowser GetColumnsBrowser()
			{
			return new ColumnsBrowser<TIOneColumnDefinition>(cnxProvider, options);
			}
		}
	}
