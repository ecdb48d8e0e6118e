/*
 * SQL Server engine editions by number, with 0 meaning Unknown.
 */
namespace ZalviRo.Data.SqlServer
{
	public enum EngineEdition
	{
		Unknown			= 0
		,
		Personal		= 1
		,
		Standard		= 2
		,
		Enterprise		= 3
		,
		Express			= 4
		,
		Azure			= 5
	}
}
