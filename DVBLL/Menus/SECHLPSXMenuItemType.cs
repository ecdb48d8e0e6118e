namespace DVBLL
{
    /// <summary>The kinds of menu item the security helper (SECHLPSX) keeps in a user's menu.</summary>
    public enum SECHLPSXMenuItemType
    {
        Menu,
        Query,
        Report,
        ReportBook,
        Cube,
        CubeOlap,
        StaticQuery,
        StaticReport,
        StaticCube,
        SharedFolder,
        BuilderLink,
        LinkFile
    }
}
