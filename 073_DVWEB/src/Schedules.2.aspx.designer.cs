public partial class DVWEB_Tasks_Schedules
{
    protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;

    protected global::NavBarControl ctrlNavBar;

    protected global::System.Web.UI.UpdatePanel upanSchedules;

    protected global::ZalviRo.Web.UI.Controls.ModernButton imaNew;

    protected global::System.Web.UI.WebControls.Button butCancelSearch;

    protected global::System.Web.UI.WebControls.TextBox txtSearch;

    protected global::System.Web.UI.WebControls.Button butSearch;

    protected global::System.Web.UI.WebControls.ObjectDataSource dsScheduleItems;

    protected global::System.Web.UI.WebControls.Button btnSchedsPageSize;

    protected global::System.Web.UI.WebControls.HiddenField hidSchedsPageSize;

    protected global::ZalviRo.Web.UI.Controls.GridView gridScheduleItems;

    protected global::System.Web.UI.WebControls.Label labTaskError;

    protected global::System.Web.UI.WebControls.Label ShareTitle;

    protected global::System.Web.UI.UpdatePanel upanShare;

    protected global::System.Web.UI.WebControls.Label labRunShortcut;

    protected global::System.Web.UI.WebControls.TextBox txtRunShortcut;
}
