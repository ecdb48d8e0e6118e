namespace DVWEB
{
    public partial class Support
    {
        protected NavBarControl ctrlNavBar;
        protected global::System.Web.UI.WebControls.Label labCompanyZalviRo;
        protected global::System.Web.UI.WebControls.Label labCompanyVelrabex;
        protected global::System.Web.UI.WebControls.Panel panAddressSupport;
        protected global::System.Web.UI.WebControls.Label labAddressZalviRo;
        protected global::System.Web.UI.WebControls.Label labAddressVelrabex;
        protected global::System.Web.UI.WebControls.Panel panPhoneSupport;
        protected global::System.Web.UI.WebControls.Label labPhoneZalviRo;
        protected global::System.Web.UI.WebControls.Label labPhoneVelrabex;
        protected global::System.Web.UI.WebControls.Panel panMailSupport;
        protected global::System.Web.UI.WebControls.HyperLink hypMailZalviRo;
        protected global::System.Web.UI.WebControls.HyperLink hypMailVelrabex;
        protected global::System.Web.UI.WebControls.Panel panContactSupport;
        protected global::System.Web.UI.WebControls.Label labContactZalviRo;
        protected global::System.Web.UI.WebControls.Label labContactVelrabex;
        protected global::System.Web.UI.WebControls.Panel panWebSiteSupport;
        protected global::System.Web.UI.WebControls.HyperLink hypWebSiteZalviRo;
        protected global::System.Web.UI.WebControls.HyperLink hypWebSiteVelrabex;
    }
}
