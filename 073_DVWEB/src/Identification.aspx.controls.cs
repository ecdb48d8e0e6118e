// The controls of /Parameters/Identification.aspx that Identification.aspx.cs names (the part has no designer file for it).
public partial class Parameters_Identification
{
    protected global::NavBarControl ctrlNavBar;
    protected global::System.Web.UI.WebControls.Label labDVUserName;
    protected global::System.Web.UI.WebControls.ListBox lbDVGroups;
    protected global::System.Web.UI.WebControls.Label labWinUserName;
    protected global::System.Web.UI.WebControls.ListBox lbWinGroups;
    protected global::System.Web.UI.WebControls.Label labIP;
    protected global::System.Web.UI.WebControls.Panel panWinInfo;
    protected global::System.Web.UI.WebControls.Panel panPowerBIAuthentication;
    protected global::System.Web.UI.WebControls.Panel panPowerBILogin;
    protected global::System.Web.UI.WebControls.TextBox txtAzurePBIXUser;
    protected global::System.Web.UI.WebControls.Label RefreshTokenDefined;
    protected global::System.Web.UI.WebControls.TextBox txtPBIXUser;
    protected global::System.Web.UI.WebControls.TextBox txtPBIXPassword;
    protected global::System.Web.UI.WebControls.Panel panOAuth2ClientIDs;
    protected global::System.Web.UI.WebControls.TextBox txtOAuth2Endpoint;
}
