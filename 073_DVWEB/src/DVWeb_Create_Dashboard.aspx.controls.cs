// The controls of /Create/Dashboard.aspx that DVWeb_Create_Dashboard.aspx.cs names (the part has no designer file for it).
public partial class DVWEB_Create_Dashboard
{
    protected global::NavBarControl ctrlNavBar;
}
