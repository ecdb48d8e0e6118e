/*
 * Gives a query field's data type from the d7vnrtEXLib type enumeration.
 */
using d7vnrtEXLib;

namespace ZalviRo.RENRINO.Builder.Client.TabularData.Provider.Metadata
{
	public interface IQueryFieldInfo
	{
		tagZalviRoDataType ZalviRoDataType { get; }
	}
}
