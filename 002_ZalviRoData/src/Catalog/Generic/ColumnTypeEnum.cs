/*
 * Kinds of catalog column, numbered from Zero up to Parameter.
 */
namespace ZalviRo.Data.Catalog.Generic
{
	public enum ColumnTypeEnum
	{
		Zero		= 0, 
		Field		= 1, 
		Dimension	= 2, 
		Measure		= 3, 
		Parameter	= 4
	}
}
