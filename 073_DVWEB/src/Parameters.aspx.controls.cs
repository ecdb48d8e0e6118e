// The controls of /Parameters/Parameters.aspx that Parameters.aspx.cs names (the part has no designer file for it).
public partial class DVWEB_Parameters_Parameters
{
    protected global::NavBarControl ctrlNavBar;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trUsers;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trSecure;
    protected global::System.Web.UI.HtmlControls.HtmlTableRow trMenuBuilder;
}
