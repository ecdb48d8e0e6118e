/*
 * Factories that return the columns browser used below an artificial level, in typed and untyped
 * forms.
 */
namespace ZalviRo.Data.Catalog.Generic.ArtificialLevel
{
    public interface ISubLevelColumnsBrowserFactory<TLevelDefinition>
	{
        IColumnsBrowser GetColumnsBrowser();
    }

    public interface ISubLevelColumnsBrowserFactory
    {
        IColumnsBrowser GetColumnsBrowser();
    }
}
