namespace DVWEB
{
    public partial class TermsConditions
    {
        protected global::NavBarControl ctrlNavBar;

        protected global::System.Web.UI.WebControls.Panel panZalviRoLicenseAgreement;

        protected global::System.Web.UI.WebControls.Panel panVelrabexLicenseAgreement;

        protected global::System.Web.UI.WebControls.Label Label1;
    }
}
