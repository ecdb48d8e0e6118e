namespace DVWEB
{
    public partial class TermsConditions
    {
        protected NavBarControl ctrlNavBar;
        protected global::System.Web.UI.WebControls.Panel panZalviRoLicenseAgreement;
        protected global::System.Web.UI.WebControls.Panel panVelrabexLicenseAgreement;
        protected global::System.Web.UI.WebControls.Label Label1;
    }
}
