/*
 * Creates a new TablesBrowser on each GetTablesBrowser call from the connection provider and
 * options fixed at construction; each new browser looks up its catalog RFC function in its
 * constructor.
 */
using ZalviRo.Data.Catalog.Generic.ArtificialLevel;
using ZalviRo.Data.Catalog.Generic;

namespace ZalviRo.Sap.Client.Data.Queries.Catalog
	{
	public class TablesBrowserFactory<TIOneTableDefinition> : ISubLevelTablesBrowserFactory, ISubLevelTablesBrowserFactory<LevelDefinition>
		where TIOneTableDefinition : IOneTableDefinitionImplBase, new()
		{   
		IR3connectionProvider cnxProvider;
		ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options;
		bool globalArea => (options & ZalviRo.Sap.Client.Data.Catalog.OptionsEnum.GlobalArea) != 0;

		public TablesBrowserFactory(IR3connectionProvider cnxProvider, ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options)
			{
			this.cnxProvider = cnxProvider;
			this.options = options;
			}

		public ITablesBrowser GetTablesBrowser()
			{
			return new TablesBrowser<TIOneTableDefinition>(cnxProvider, options);
			}
		}
	}
