// The controls of /Publish/EditRSS.aspx that Edit_RSS.aspx.cs names (the part has no designer file for it).
public partial class DVWEB_Publish_EditRSS
{
    protected global::NavBarControl ctrlNavBar;
    protected global::System.Web.UI.WebControls.Repeater rptRSS;
}
