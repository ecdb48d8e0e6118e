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
        LinkFile,
        URL,
        // the security helper's own names of the same kinds (the client tree's service uses them)
        mitMenu = Menu,
        mitQuery = Query,
        mitReport = Report,
        mitReportBook = ReportBook,
        mitStatic_Query = StaticQuery,
        mitStatic_Report = StaticReport,
        mitStatic_Cube = StaticCube,
        mitShared_Folder = SharedFolder,
        mitLINK_FILE = LinkFile,
        mitURL = URL,
        mitBuilder = BuilderLink
    }
}
