using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	/// <summary>
	/// Values are explicit and declared out of order; ZalviRoPrjItemQuery is 1. They appear in
	/// namespace strings, so they must not change.
	/// </summary>
	[TypeIdentifier("87CB882D-792A-44F4-B9A2-56B5418670E1", "d7vnrtEXLib.tagZalviRoProjectItemType")]
	public enum tagZalviRoProjectItemType
	{
		ZalviRoPrjItemUnknown,
		ZalviRoPrjItemQuery,
		ZalviRoPrjItemDDISql = 5,
		ZalviRoPrjItemReport = 2,
		ZalviRoPrjItemReportbook = 6,
		ZalviRoPrjItemPivot = 3,
		ZalviRoPrjItemCube = 4,
		ZalviRoPrjItemCubeConnect = 7
	}
}
