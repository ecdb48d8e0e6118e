/*
 * Kinds of catalog table entry; LevelsDefinitionsBase compares them by enum type and integer
 * value.
 */
namespace ZalviRo.Data.Catalog.Generic
{
	public enum TableTypeEnum
	{
		Zero					= 0, 
		Level					= 1, 
		ArtificialLevel			= 2, 
		TableOrView				= 3, 
		Table					= 4, 
		View					= 5, 
		Cube					= 6, 
		CubeQuery				= 7, 
		Query					= 8, 
		Parameters				= 9, 
		ParameterVirtualTable	= 10,
		FirstCustom				= 1000000
	}
}
