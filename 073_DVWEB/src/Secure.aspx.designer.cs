public partial class DVWEB_Secure_Secure
{
    protected global::ZalviRo.Web.UI.Controls.ImpStyleSheet.StylePlaceHolder StylePlaceHolder1;

    protected global::ZalviRo.Web.UI.Controls.ImpStyleSheet.Style Style11;

    protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;

    protected global::NavBarControl ctrlNavBar;

    protected global::System.Web.UI.WebControls.TextBox txtSearch;

    protected global::System.Web.UI.WebControls.Repeater rptSecureUsers;

    protected global::System.Web.UI.WebControls.Repeater rptSecureGroups;

    protected global::SecureUserEditor secureUserEditor;

    protected global::System.Web.UI.WebControls.Repeater rptSecureProperties;

    protected global::System.Web.UI.WebControls.Repeater rptSecureMenus;

    protected global::System.Web.UI.WebControls.Literal Literal1;
}
