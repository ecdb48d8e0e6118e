/*
 * Defines a COM-interop enum of project item kinds whose integer values are fixed and not in
 * declaration order (Report is 2, DDISql is 5). TypeIdentifier lets it match the same enum in
 * other assemblies through type equivalence.
 */
namespace PROJECTLib
{
  using System.Runtime.InteropServices;

  [TypeIdentifier("DEFCAE05-933A-11D2-A960-0080C8537B4C", "PROJECTLib.d7projectItemType")]
  public enum d7projectItemType
  {
    d7prjItemUnknown = 0,
    d7prjItemQuery = 1,
    d7prjItemDDISql = 5,
    d7prjItemReport = 2,
    d7prjItemReportbook = 6,
    d7prjItemPivot = 3,
    d7prjItemCube = 4,
    d7prjItemCubeConnect = 7
  }
}
