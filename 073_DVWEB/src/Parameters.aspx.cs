using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DVWEB;
using DVBLL;

public partial class DVWEB_Parameters_Parameters : Page
{
    #region properties management

    private bool _isAdmin;

    protected bool IsAdmin
    {
        get { return _isAdmin; }
    }

    #endregion

    #region page events
    /// <summary>
    /// The admin flag is read in PreInit so markup expressions can use IsAdmin.
    /// </summary>
    protected void Page_PreInit(Object sender, EventArgs e)
    {
        Page.Theme = DWCookie.Theme;
        _isAdmin = DWState.DVUser.IsAdministrator;
    }
    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // handle url rights
        trUsers.Visible = DWState.DVUser.CanManageUsers;
        // Row visibility is set on every request, postbacks included, before the postback branch.
        // A handled device hides the Secure and Menu Builder rows even for administrators.
        bool isHandledDevice = DVWEB.Global.IsHandledDevice(Request.ServerVariables["HTTP_USER_AGENT"]);
        trSecure.Visible = !isHandledDevice && DVWEB.Global.EnableSecure && DWState.DVUser.IsAdministrator;
        trMenuBuilder.Visible = !isHandledDevice
            && DVWEB.Global.EnableMenuBuilder
            && DWState.DVUser.IsAdministrator;

        // continue case it is a new page access
        if (IsPostBack)
        {
            // manage case where access happen with a new session
            // this will cause default.aspx to be called to create
            // a new DVWEB session, and then this page will
            // redirect to the parameters/parameters.aspx (this page) again
            DVWEB.Global.ManageNewSession(Session, Response);
        }
        else
        {
            // inform popup like modules should be closed on every page access
            // this should take place on every user access to a page from the navigation menu
            // it will not be used if the user performs an access from hyperlink on the same page
            DVWEB.DWState.NavMenuState = DVNavMenuState.Configure;

            // create menu
            IEnumerable<h<string, string, string>> hlist =
                new List<DWMenuItems.MenuLink>{
                        DWState.GetHomeRootLink(""),
                        DWState.GetCurrentNavMenuSectionLink("")
                    }.Select(lnk => new h<string, string, string>(lnk.Text, lnk.URL, lnk.target));
            ctrlNavBar.DataSource = hlist;
            ctrlNavBar.DataBind();
            // The list holds only home and section links, so the title uses the section text.
            this.Page.Title = DVWEB.DWDisplay.BuildPageTitle(hlist.Last().Text);
        }

    }
    #endregion
}
