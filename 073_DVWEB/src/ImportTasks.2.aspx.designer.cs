public partial class DVWEB_Tasks_ImportTasks
{
    protected global::NavBarControl ctrlNavBar;

    protected global::System.Web.UI.WebControls.Panel panImportTasksInfos;

    protected global::System.Web.UI.WebControls.Panel panImportTasks;

    protected global::System.Web.UI.WebControls.FileUpload XMLFileUpload;

    protected global::System.Web.UI.WebControls.CheckBox chkConvertPaths;

    protected global::System.Web.UI.WebControls.CheckBox chkOverwriteTasks;

    protected global::System.Web.UI.WebControls.Panel panResImport;

    protected global::System.Web.UI.WebControls.Label labResImportTasks;

    protected global::ZalviRo.Web.UI.Controls.HighlightLabel labError;
}
