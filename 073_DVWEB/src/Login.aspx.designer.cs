public partial class Login
{
    protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
    protected global::ZalviRo.Web.UI.Controls.ImpStyleSheet.StylePlaceHolder StylePlaceHolder1;
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
    protected global::System.Web.UI.ScriptManager ScriptManager1;
    protected global::System.Web.UI.WebControls.ImageButton imaLogo;
    protected global::System.Web.UI.WebControls.Table Table1;
    protected global::System.Web.UI.WebControls.Label labUID;
    protected global::System.Web.UI.WebControls.TextBox txtUID;
    protected global::System.Web.UI.WebControls.Label labPWD;
    protected global::System.Web.UI.WebControls.TextBox txtPWD;
    protected global::System.Web.UI.WebControls.TableRow trCheckCode;
    protected global::System.Web.UI.WebControls.Label labCheckCode;
    protected global::System.Web.UI.WebControls.TextBox txtCheckCode;
    protected global::System.Web.UI.WebControls.TableRow trPictogram;
    protected global::System.Web.UI.WebControls.Label labPictogram;
    protected global::System.Web.UI.WebControls.Image imaCheckCode;
    protected global::ZalviRo.Web.UI.Controls.ModernButton butOK;
    protected global::ZalviRo.Web.UI.Controls.HighlightLabel labError;
}
