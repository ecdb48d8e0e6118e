public partial class DVWEB_MasterPageView
{
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    protected global::System.Web.UI.WebControls.PlaceHolder PlaceHolder1;
    protected global::ZalviRo.Web.UI.Controls.ImpStyleSheet.StylePlaceHolder StylePlaceHolder1;
    protected global::System.Web.UI.WebControls.ContentPlaceHolder head;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.WebControls.ContentPlaceHolder ContentPlaceHolder1;
}
