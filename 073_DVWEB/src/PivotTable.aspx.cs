/*
 * Serves the pivot-table editor to licensed users with the pivot-create right. On first load it
 * turns on page methods on the master's script manager so client script can call SavePivotTable.
 * It registers, once, a startup script setting global client variables: script folder, query
 * handler URL, output formats and the .ptd extension. It then binds a three-level breadcrumb
 * ending in this page, whose text also becomes the title. Postbacks only run the session check.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

using ZalviRo.Web.UI.Controls.ImpStyleSheet;
using System.Web.Services;
using DVBLL;
using System.Web.UI;
using DVWEB;

public partial class PivotTable : System.Web.UI.Page
{
    protected void Page_PreInit(object sender, EventArgs e)
    {
        if (!Global.IsLicenceReporting || !DWState.DVUser.CanCreatePivot)
        {
            throw new HttpException(403, Resources.Resources.PageForbidden);
        }

        Page.Theme = DWCookie.Theme;
    }

    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    /// <summary>
    /// Breadcrumb entry for this page: its own path without query string, opened in the same frame.
    /// </summary>
    private DWMenuItems.MenuLink GetCurrentPageLink()
    {
        return new DWMenuItems.MenuLink()
        {
            URL = Request.Url.AbsolutePath,
            Text = Resources.Resources.CREATE_PivotTable,
            target = "_self",
        };
    }

    /// <summary>
    /// Called as an ASP.NET AJAX page method, so it runs statically outside the page life cycle;
    /// the content goes to the file manager with JSON encoding.
    /// </summary>
    [WebMethod]
    public static void SavePivotTable(string file, string content)
    {
        DVWEB.FileManager.SaveFile(file, content, FileManager.Encoding.JSON);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
        {
            Global.ManageNewSession(Session, Response);
            return;
        }
        //This is needed for PageMethods (AJAX calls from JS)
        ScriptManager ctrlScriptManager = (ScriptManager)(Master.FindControl("ScriptManager1"));
        // Without this the client-side PageMethods proxy for SavePivotTable is not generated; if
        // the master has no control with that id, this line throws.
        ctrlScriptManager.EnablePageMethods = true;

        //Client-side JS global variables
        if (!this.Page.ClientScript.IsStartupScriptRegistered("initPivotTableVariables"))
        {
            // Each value is serialized with Json.NET so paths and format names become quoted
            // JavaScript literals rather than raw text pasted into the script.
            Newtonsoft.Json.Linq.JValue zalviroScriptPath = new Newtonsoft.Json.Linq.JValue(VirtualPathUtility.ToAbsolute("~/Scripts"));
            Newtonsoft.Json.Linq.JValue zalviroQueryPath = new Newtonsoft.Json.Linq.JValue(VirtualPathUtility.ToAbsolute("~/Menus/Query.ashx"));
            Newtonsoft.Json.Linq.JArray zalviroPTOutputFormats = new Newtonsoft.Json.Linq.JArray(DVOutputFormatInfo.PivotDataTable);
            Newtonsoft.Json.Linq.JArray zalviroPTExtensions = new Newtonsoft.Json.Linq.JArray(".ptd");

            //Build the register to be done on the client
            StringBuilder SB = new StringBuilder();
            SB.Append("<script type=\"text/javascript\"");
            SB.Append(">\n");
            SB.Append("  zalviroScriptPath = ");
            SB.Append(zalviroScriptPath.ToString(Newtonsoft.Json.Formatting.None));
            SB.Append(";\n");
            SB.Append("  zalviroQueryPath = ");
            SB.Append(zalviroQueryPath.ToString(Newtonsoft.Json.Formatting.None));
            SB.Append(";\n");
            SB.Append("  zalviroPTOutputFormats = ");
            SB.Append(zalviroPTOutputFormats.ToString(Newtonsoft.Json.Formatting.None));
            SB.Append(";\n");
            SB.Append("  zalviroPTExtensions = ");
            SB.Append(zalviroPTExtensions.ToString(Newtonsoft.Json.Formatting.None));
            SB.Append(";\n</script>");

            this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "initPivotTableVariables", SB.ToString());
        }

        DWState.NavMenuState = DVNavMenuState.Create;

        List<DWMenuItems.MenuLink> links = new List<DWMenuItems.MenuLink>();
        links.Add(DWState.GetHomeRootLink());
        links.Add(DWState.GetCurrentNavMenuSectionLink());
        links.Add(GetCurrentPageLink());

        var fromList =
            from lnk in links
            select new h<string, string, string>(lnk.Text, lnk.URL, lnk.target);

        ctrlNavBar.DataSource = fromList;
        ctrlNavBar.DataBind();

        this.Page.Title = DWDisplay.BuildPageTitle(fromList.Last().Text);
    }
}
