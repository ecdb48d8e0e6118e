namespace DVWEB
{
    public partial class DataSourceLoginItemControl
    {
        protected global::System.Web.UI.ScriptManagerProxy ScriptManagerProxy1;
        protected global::System.Web.UI.WebControls.Label labDataSource;
        protected global::System.Web.UI.WebControls.DropDownList ddlDataSource;
        protected global::System.Web.UI.WebControls.Label labUserID;
        protected global::System.Web.UI.WebControls.TextBox txtUserID;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divButtonGetProjects;
        protected global::System.Web.UI.WebControls.Button ButtonGetProjects;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divGoogleConsole;
        protected global::System.Web.UI.WebControls.HyperLink lnkGoogleConsole;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divImgWait;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divComboProjectsId;
        protected global::System.Web.UI.WebControls.DropDownList DropDownListBQProjectsId;
        protected global::System.Web.UI.HtmlControls.HtmlTableRow trPassword;
        protected global::System.Web.UI.WebControls.Label labPassword;
        protected global::System.Web.UI.WebControls.TextBox txtPassword;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divGenerateRefreshToken;
        protected global::System.Web.UI.WebControls.HyperLink lnkGetBQAuthorizationCode;
        protected global::ZalviRo.Web.UI.Controls.HighlightLabel labError;
    }
}
