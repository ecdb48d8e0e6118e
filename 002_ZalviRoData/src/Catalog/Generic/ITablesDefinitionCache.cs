/*
 * Stores, fetches and removes table definitions by path; a fetch also receives a tables browser.
 */
namespace ZalviRo.Data.Catalog.Generic
{
	public interface ITablesDefinitionCache
	{
		IOneTableDefinition GetTableDefinition(string path, ITablesBrowser tablesBrowser);
		void StoreTableDefinition(string path, IOneTableDefinition oneTableDefinition);
		void RemoveTableDefinition(string path);
	}
}
