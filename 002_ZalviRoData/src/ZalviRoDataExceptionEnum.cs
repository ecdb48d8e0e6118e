/*
 * Codes that distinguish the kinds of errors raised by this data library.
 */
namespace ZalviRo.Data
{
	public enum ZalviRoDataExceptionEnum
	{
		Zero							= 0
		,
		Generic							= 1
		,
		CatalogGenericLevelNotFound = 2
		,
		ExportToSqlCancelled = 3
	}
}
