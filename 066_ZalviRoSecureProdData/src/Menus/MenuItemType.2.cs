/*
 * Kinds of menu item; None is 0 and each later member counts up by one, so Folder is 1 and
 * CubeOlap is 14.
 */
namespace ZalviRo.Secure.ProdData.Menus {
    public enum MenuItemType {

        None = 0,
        Folder,
        Query,
        Report,
        Cube,
        StaticQuery,
        StaticReport,
        StaticCube,
        SharedFolder,
        EBIS,
        LinkFile,
        URL,
        DataSetVision,
        ReportBook,
        CubeOlap
    }

}
