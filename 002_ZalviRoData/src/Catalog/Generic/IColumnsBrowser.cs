/*
 * Contract for listing the columns of a given catalog table definition.
 */
namespace ZalviRo.Data.Catalog.Generic
{
	public interface IColumnsBrowser
	{
		IColumnsList GetColumns(IOneTableDefinition table);
	}
}
