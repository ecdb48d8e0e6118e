/*
 * Hands out column browsers for cube catalog levels. It keeps the connection provider and options
 * given at construction, and on every GetColumnsBrowser call it creates a new ColumnsBrowser of
 * the same column-definition type with those two values.
 */
using ZalviRo.Data.Catalog.Generic.ArtificialLevel;

namespace ZalviRo.Sap.Client.Data.Cubes.Catalog
{
  public class ColumnsBrowserFactory<TIOneColumnDefinition> : ISubLevelColumnsBrowserFactory, ISubLevelColumnsBrowserFactory<LevelDefinition>
    where TIOneColumnDefinition : ZalviRo.Data.Catalog.Generic.IOneColumnDefinitionImplBase, new()
  {
    private IR3connectionProvider cnxProvider;
    private ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options;

    public ColumnsBrowserFactory(IR3connectionProvider cnxProvider, ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options)
    {
      this.cnxProvider = cnxProvider;
      this.options = options;
    }

    public ZalviRo.Data.Catalog.Generic.IColumnsBrowser GetColumnsBrowser()
    {
      return new ColumnsBrowser<TIOneColumnDefinition>(this.cnxProvider, this.options);
    }
    
  }
}
