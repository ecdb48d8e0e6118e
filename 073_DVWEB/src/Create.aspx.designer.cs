public partial class Create
{
    protected NavBarControl ctrlNavBar;
    protected System.Web.UI.WebControls.TableRow trCreateDashboard;
    protected System.Web.UI.HtmlControls.HtmlAnchor A3;
    protected System.Web.UI.WebControls.Label Label5;
    protected System.Web.UI.WebControls.TableRow trCreatePivot;
    protected System.Web.UI.HtmlControls.HtmlAnchor A5;
    protected System.Web.UI.WebControls.Label Label6;
}
