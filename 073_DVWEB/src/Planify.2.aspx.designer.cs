public partial class DVWEB_Tasks_Planify
{
    protected global::NavBarControl ctrlNavBar;

    protected global::System.Web.UI.WebControls.HyperLink ASchedules;

    protected global::System.Web.UI.WebControls.HyperLink ATasks;

    protected global::System.Web.UI.WebControls.HyperLink butImport;
}
