public partial class DVWEB_Tasks_Tasks
{
	protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
	protected NavBarControl ctrlNavBar;
	protected global::System.Web.UI.UpdatePanel upanTasks;
	protected global::ZalviRo.Web.UI.Controls.ModernButton imaNewSQLTask;
	protected global::ZalviRo.Web.UI.Controls.ModernButton imaNewGenericTask;
	protected global::System.Web.UI.HtmlControls.HtmlGenericControl divRunJob;
	protected global::System.Web.UI.WebControls.Button butCancelSearch;
	protected global::System.Web.UI.WebControls.TextBox txtSearch;
	protected global::System.Web.UI.WebControls.Button butSearch;
	protected global::System.Web.UI.WebControls.ObjectDataSource dsTaskItems;
	protected global::System.Web.UI.WebControls.HiddenField hidTasksPageSize;
	protected global::ZalviRo.Web.UI.Controls.GridView gridTaskItems;
	protected global::System.Web.UI.WebControls.Label labTaskError;
}
