/*
 * Kinds of menu items; Menu casts the raw item's Type number directly to this enum, and Folder,
 * Query, Report and SharedFolder steer its traversal and interface choice.
 */
namespace ZalviRo.Secure.ProdData.Menus
{
    public enum MenuItemType
    {
        None = 0,
        Folder = 1,
        Query = 2,
        Report = 3,
        Cube = 4,
        StaticQuery = 5,
        StaticReport = 6,
        StaticCube = 7,
        SharedFolder = 8,
        EBIS = 9,
        LinkFile = 10,
        URL = 11,
        DataSetVision = 12,
        ReportBook = 13,
        CubeOlap = 14,
    }
}
