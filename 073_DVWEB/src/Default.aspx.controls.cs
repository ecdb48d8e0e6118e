// The controls of Default.aspx that Default.aspx.cs names (the part has no designer file for Default:
// Default.aspx.designer.cs declares the home page's class).
public partial class Default
{
    protected global::System.Web.UI.WebControls.PlaceHolder liCreateSection;
    protected global::System.Web.UI.WebControls.PlaceHolder liPublishSection;
    protected global::System.Web.UI.WebControls.PlaceHolder liTasksSection;
    protected global::System.Web.UI.WebControls.TreeView treeMenuItems;
    protected global::System.Web.UI.WebControls.TreeView treeFlows;
    protected global::System.Web.UI.WebControls.TreeView treeTasks;
    protected global::System.Web.UI.WebControls.TreeView treeCreateDashboard;
    protected global::System.Web.UI.WebControls.TreeView treeCreatePivotTable;
    protected global::System.Web.UI.WebControls.TreeView treeUsers;
    protected global::System.Web.UI.WebControls.TreeView treeSecure;
}
