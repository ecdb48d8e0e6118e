/*
 * Factories that return the tables browser used below an artificial level, in typed and untyped
 * forms.
 */
namespace ZalviRo.Data.Catalog.Generic.ArtificialLevel
{
    public interface ISubLevelTablesBrowserFactory<TLevelDefinition>
	{
        ITablesBrowser GetTablesBrowser();
    }

    public interface ISubLevelTablesBrowserFactory
    {
        ITablesBrowser GetTablesBrowser();
    }
}
