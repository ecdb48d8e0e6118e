// The controls of /Parameters/View.aspx that View.aspx.cs names (the part has no designer file for it).
public partial class DVWEB_Parameters_View
{
    protected global::NavBarControl ctrlNavBar;
    protected global::System.Web.UI.WebControls.DropDownList ddlTheme;
    protected global::System.Web.UI.WebControls.ListView lvLanguages;
    protected global::System.Web.UI.WebControls.DropDownList ddlLanguageFormats;
    protected global::System.Web.UI.WebControls.CheckBox chkEnableOWCCube;
}
