/*
 * Serves two things: a JSON handler that reports when the tasks section was last updated, and the
 * home page code-behind. Before the page builds, non-administrators with a configured home
 * dashboard are searched for a matching file in their menus and redirected to it. The
 * CheckHomePage overloads walk from user to menu, to folder, to shared folder, to file, and the
 * name is upper-cased once at the top. Page_Load shows or hides sections by licence, permission
 * and device type. On the first request only, it also binds the navigation bar and favorites and
 * may switch to showing a single favorite.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using DVBLL;
using DVWEB;

namespace DVWEB
{
    public class LastSectionsUpdates : IHttpHandler
    {
        #region IHttpHandler Membres

        public void ProcessRequest(HttpContext context)
        {
            context.Response.Clear();
            context.Response.ContentType = "application/json";
            // The "/" and ":" in the format string are the current culture's date and time
            // separators, so the text in the JSON depends on the request culture.
            context.Response.Write("{ \"LastUpdates\" : { \"TasksSection\" : \"" + Global.LastTasksUpdate.ToString("yyyy/MM/dd HH:mm:ss") + "\" } }");
        }

        public bool IsReusable
        {
            get { return false; }
        }

        #endregion
    }
}

public partial class DVWEB_Home : System.Web.UI.Page
{
    #region Protección contra HomePage, comprobación de que la muestra de una determinada HomePage es posible
	/// <summary>
	/// Compares the upper-cased file name with a name the caller has already upper-cased. On a
	/// match, it redirects to the item's own URL, or, when that is null, to a Display.ashx URL
	/// built from the menu, shared folder and file. Response.Redirect ends the request, so the
	/// first match wins and later items are never checked.
	/// </summary>
	protected void CheckHomePage(DVUser dvUser, DVMenu dvMenu, DVMenuSharedFolderItem dvMenuSharedFolder, DVFileItem dvFileItem, string name)
	{
		if (dvFileItem.FileName.ToUpper() == name)
		{
			string validUrl = dvFileItem.URL;
			if (validUrl == null)
			{
				String menuToken;
				NameValueCollection possibleQueryString;
				DWDisplay.BuildURLShortcutBase(dvMenu, dvMenuSharedFolder, dvFileItem, DWShortcutMode.Standard, out menuToken, out possibleQueryString);
				validUrl = "~/Menus/Display.ashx" + DVQS.BuildQS(possibleQueryString);
			}
			Response.Redirect(validUrl);
		}
	}
	protected void CheckHomePage(DVUser dvUser, DVMenu dvMenu, DVMenuSharedFolderItem dvMenuSharedFolder, string name)
	{
		// The shared folder's content is loaded before FileItems is read, so that its files can be
		// enumerated.
		dvMenuSharedFolder.LoadSharedFolderContent(dvUser, false);
		foreach (DVFileItem dvFileItem in dvMenuSharedFolder.FileItems)
		{
			CheckHomePage(dvUser, dvMenu, dvMenuSharedFolder, dvFileItem, name);
		}
	}
    /// <summary>
    /// Looks only at the shared folders inside a menu folder, and searches only those that are
    /// group shared folders.
    /// </summary>
    protected void CheckHomePage(DVUser dvUser, DVMenu dvMenu, DVMenuFolderItem dvMenuFolder, string name)
	{
        foreach (DVMenuItem dvMenuItem in dvMenuFolder.MenuItems)
		{
			if (!(dvMenuItem is DVMenuSharedFolderItem))
				continue;
			DVMenuSharedFolderItem dvMenuSharedFolder = (DVMenuSharedFolderItem)dvMenuItem;
			dvMenuSharedFolder.LoadSharedFolderContent(dvUser, false);
			if (!dvMenuSharedFolder.IsGroupSharedFolder)
				continue;
			CheckHomePage(dvUser, dvMenu, dvMenuSharedFolder, name);
		}
	}
	/// <summary>
	/// Searches user shared folders across all menus first, then folder items in a second pass, so
	/// a match in a user shared folder redirects before any group folder is looked at. Menus whose
	/// MenuItems is null are skipped.
	/// </summary>
	protected void CheckHomePage(DVUser dvUser, string name)
	{
		String validName = name.ToUpper();
		foreach (DVMenu dvMenu in dvUser.DVMenus)
		{
            if (dvMenu.MenuItems != null)
            {
                foreach (DVMenuItem dvMenuItem in dvMenu.MenuItems)
                {
                    if (dvMenuItem is DVMenuSharedFolderItem)
                    {
                        DVMenuSharedFolderItem dvMenuSharedFolder = (DVMenuSharedFolderItem)dvMenuItem;
                        if (dvMenuSharedFolder.IsUserSharedFolder)
                        {
                            CheckHomePage(dvUser, dvMenu, dvMenuSharedFolder, validName);
                        }
                    }
                }
            }
		}
		foreach (DVMenu dvMenu in DWState.DVUser.DVMenus)
		{
            if (dvMenu.MenuItems != null)
            {
                foreach (DVMenuItem dvMenuItem in dvMenu.MenuItems)
                {
                    if (dvMenuItem is DVMenuFolderItem)
                    {
                        CheckHomePage(dvUser, dvMenu, (DVMenuFolderItem)dvMenuItem, validName);
                    }
                }
            }
		}
    }
	/// <summary>
	/// Runs in PreInit so the redirect happens before any controls are built. Administrators, and
	/// installs without a HomeDashboard setting, always reach the normal home page.
	/// </summary>
	protected void Page_PreInit(object sender, EventArgs e)
	{
		Page.Theme = DWCookie.Theme;

		DVUser dvUser = DWState.DVUser;
		if (!dvUser.IsAdministrator && !String.IsNullOrEmpty(Global.HomeDashboard))
		{
			CheckHomePage(dvUser, Global.HomeDashboard);
		}
	}
    #endregion

    protected override void InitializeCulture()
	{
		DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

	protected String FavoriteToDisplay = "";

    protected String SplashLogoUrl
    {
        get
        {
            return DVMiscTools.GetUrlSplashLogo();
        }
    }

    /// <summary>
    /// Static page method called from client script, which EnablePageMethods in Page_Load makes
    /// available. It has no page instance, so it works only through DWHomePageItems.
    /// </summary>
    [System.Web.Services.WebMethod]
    public static void SaveFavorites(JSHomePageItem[] favorites)
    {
        DWHomePageItems.UpdateHomePageItems(favorites);
    }

    /// <summary>
    /// For each data row, it appends the thumbnail CSS class to the class set in the markup. When a
    /// thumbnail URL exists, it is applied both as the CSS background image and as a custom
    /// attribute holding the same URL.
    /// </summary>
    protected void rptFavorites_ItemDataBound(object sender, RepeaterItemEventArgs e)
    {
        System.Data.DataRowView iRow = e.Item.DataItem as System.Data.DataRowView;

        if (iRow != null)
        {
            System.Web.UI.WebControls.WebControl panThumbnail = (System.Web.UI.WebControls.WebControl)e.Item.FindControl("panFavoriteThumbnail");

            if (panThumbnail != null)
            {
                DVUser        vUser          = DWState.DVUser;
                String        vHost          = this.Request.Url.Host;
                String        vUrlThumbnail  = DWHomePageItems.GetThumbnailUrl(iRow.Row);

                panThumbnail.CssClass  += DWHomePageItems.GetThumbnailCssClass(vUser, iRow.Row, vHost);

                if (!String.IsNullOrEmpty(vUrlThumbnail))
                {
                    panThumbnail.Style.Add("background-image", "url(" + vUrlThumbnail + ")");
                    panThumbnail.Attributes.Add("zalviro-image", vUrlThumbnail);
                }
            }
        }
    }

    protected void Page_Load(object sender, System.EventArgs e)
    {
        DVUser vUser = DWState.DVUser;
        // Computed once here and reused in all three checks below. A handled device never sees the
        // create, publish or tasks sections.
        Boolean vIsHandledDevice = Global.IsHandledDevice(Request.ServerVariables["HTTP_USER_AGENT"]);

        if (Global.IsLicenceReporting && !vIsHandledDevice && (vUser.CanCreateDashboard || vUser.CanCreatePivot))
        {
            liCreateSection.Visible = true;
        }
        else
        {
            liCreateSection.Visible = false;
        }

        if (!vIsHandledDevice && vUser.CanManageFlows)
        {
            liPublishSection.Visible = true;
        }
        else
        {
            liPublishSection.Visible = false;
        }

        if (Global.IsLicenceScheduledTasks && !vIsHandledDevice && (vUser.CanCreateTask || vUser.CanCreateSchedule))
        {
            liTasksSection.Visible = true;
        }
        else
        {
            liTasksSection.Visible = false;
        }


        // Postbacks only run the session check and return. Binding the navigation bar and
        // favorites, and setting the title and logo, happen only on the first request.
        if (this.IsPostBack)
        {
            Global.ManageNewSession(Session, Response);

            return;
        }

        ScriptManager vM = (ScriptManager)this.Master.FindControl("ScriptManager1");
        // Needed for the static SaveFavorites web method to be callable from the page's script.
        vM.EnablePageMethods = true;

        List<DWMenuItems.MenuLink> vNB = new List<DWMenuItems.MenuLink>();
        vNB.Add(DWState.GetHomeRootLink(""));
        // The list holds exactly one link, the home root, so Last() below returns it and the page
        // title is built from its text.
        var vNavigationBar = vNB.Select(lnk => new { Text = lnk.Text, NavigateUrl = lnk.URL, Target = lnk.target });

        ctrlNavBar.DataSource = vNavigationBar;
        ctrlNavBar.DataBind();
        this.Page.Title = DWDisplay.BuildPageTitle(vNavigationBar.Last().Text);

        var vPd = DWHomePageItems.GetHomePageItems();
        // Takes the first favorite row whose Display column is true. If there is one, the list
        // panel is hidden and the display panel shows that favorite's URL through
        // FavoriteToDisplay.
        var vIsFavoriteToDisplay = vPd.AsEnumerable().FirstOrDefault(dr => (Boolean)dr["Display"]);

        if (vIsFavoriteToDisplay != null)
        {
            panFavoriteList.Style.Add("display", "none");
            panFavoriteDisplay.Visible = true;

            if (vPd.Rows.Count > 0)
                liFavoritesSection.Visible = true;

            FavoriteToDisplay = (String)vIsFavoriteToDisplay["URL"];
        }

        rptFavorites.DataSource = vPd;
        rptFavorites.DataBind();

        cert_dataset_edition vType = DVLicense.GetLicenseType();

        // These two licence editions get a different logo CSS class; every other edition keeps the
        // one set in the markup.
        if (vType == cert_dataset_edition.offline_enterprise || vType == cert_dataset_edition.nomad)
        {
            lnkLogo.CssClass = "zalviroInfoBarSSDLogo";
        }
    }
}
