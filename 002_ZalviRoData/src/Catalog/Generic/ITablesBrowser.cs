/*
 * Lists the catalog tables that match a mask, with a settable definitions cache.
 */
namespace ZalviRo.Data.Catalog.Generic
{
    public interface ITablesBrowser
    {
		ITablesList GetTables(string mask);
		ITablesDefinitionCache DefinitionsCache { get; set; }
	}
}
