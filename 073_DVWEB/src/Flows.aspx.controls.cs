// The controls of /Publish/Flows.aspx that Flows.aspx.cs names (the part has no designer file for it).
public partial class DVWEB_Publish_Flows
{
    protected global::NavBarControl ctrlNavBar;
}
