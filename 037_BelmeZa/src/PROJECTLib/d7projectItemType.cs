/*
 * Embedded interop enum for project item types. Its members take the values 0 to 7, each used
 * once.
 */
using System.Runtime.InteropServices;
namespace PROJECTLib
{
#pragma warning disable 1591

	[TypeIdentifier("DEFCAE05-933A-11D2-A960-0080C8537B4C", "PROJECTLib.d7projectItemType")]
	public enum d7projectItemType
	{
		d7prjItemUnknown,
		/// <summary>
		/// Implicitly 1, as it follows d7prjItemUnknown at 0.
		/// </summary>
		d7prjItemQuery,
		d7prjItemDDISql = 5,
		d7prjItemReport = 2,
		d7prjItemReportbook = 6,
		d7prjItemPivot = 3,
		d7prjItemCube = 4,
		d7prjItemCubeConnect = 7
	}
#pragma warning restore 1591
}
