/*
 * Lists project item kinds with explicit numbers out of declaration order. Cube is left implicit,
 * so it follows Pivot (3) and equals 4.
 */
using System.Runtime.InteropServices;

namespace PROJECTLib
{
    [TypeIdentifier("DEFCAE05-933A-11D2-A960-0080C8537B4C", "PROJECTLib.d7projectItemType")]
    public enum d7projectItemType
    {
        d7prjItemUnknown,
        d7prjItemQuery,
        d7prjItemDDISql = 5,
        d7prjItemReport = 2,
        d7prjItemReportbook = 6,
        d7prjItemPivot = 3,
        d7prjItemCube,
        d7prjItemCubeConnect = 7
    }
}
