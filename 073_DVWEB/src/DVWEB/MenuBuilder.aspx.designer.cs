namespace DVWEB
{
    public partial class DVWEB_Secure_MenuBuilder
    {
        protected global::ZalviRo.Web.UI.Controls.ImpStyleSheet.StylePlaceHolder StylePlaceHolder1;

        protected global::ZalviRo.Web.UI.Controls.ImpStyleSheet.Style Style11;

        protected global::ZalviRo.Web.UI.Controls.ImpStyleSheet.Style Style1;

        protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;

        protected NavBarControl ctrlNavBar;

        protected global::System.Web.UI.HtmlControls.HtmlGenericControl zalviroTreeMenu;
    }
}
