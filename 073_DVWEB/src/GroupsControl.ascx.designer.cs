public partial class GroupsControl
{
    protected global::System.Web.UI.WebControls.Panel panGroup;

    protected global::System.Web.UI.WebControls.TextBox txtGroups;

    protected global::System.Web.UI.WebControls.ListView lvGroups;

    protected global::System.Web.UI.WebControls.ObjectDataSource dsGroups;

    protected global::System.Web.UI.WebControls.ImageButton butLoadGroups;

    protected global::System.Web.UI.WebControls.ImageButton butOK;

    protected global::System.Web.UI.WebControls.ImageButton butCancel;

    protected global::ZalviRo.Web.UI.Controls.HighlightLabel labError;
}
