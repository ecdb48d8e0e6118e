public partial class SessionTimeout
{
    protected global::System.Web.UI.WebControls.HyperLink linkDefault;

    protected global::System.Web.UI.WebControls.Label labUAL;
}
