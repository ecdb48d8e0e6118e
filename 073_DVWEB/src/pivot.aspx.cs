 /*
  * Code-behind for the pivot table page. Before init it refuses the request with 403 unless
  * reporting is licensed and the user may create pivots, then applies the cookie theme. On the
  * first load it enables page methods, injects a startup script that defines the script path,
  * query handler path, output formats and file extension for client code, and builds a three-link
  * breadcrumb (home, current section, this page) that also sets the title. Postbacks only run the
  * session check, and SavePivotTable writes posted content to a file as JSON.
  */
 using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.Services;
using System.Web.SessionState;
using System.Text;
using Newtonsoft.Json.Linq;

using DVBLL;
using ZalviRo.Configuration.Common;
using DVWEB.DWMenuItems;
using DVWEB;

public partial class PivotTable : System.Web.UI.Page
{
    protected void Page_PreInit(object sender, EventArgs e)
    {
        // Checking in PreInit stops a forbidden user before any other page work runs.
        if(!DVWEB.Global.IsLicenceReporting || !DVWEB.DWState.DVUser.CanCreatePivot){throw new System.Web.HttpException(403, Resources.Resources.PageForbidden);}
        this.Page.Theme = DWCookie.Theme;
    }

    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    MenuLink GetCurrentPageLink()
    {
        return new MenuLink {URL = this.Request.Url.AbsolutePath, Text = Resources.Resources.CREATE_PivotTable, target = "_self"};
    }

    /// <summary>
    /// Callable from client script because Page_Load enables page methods on the master's
    /// ScriptManager.
    /// </summary>
    [WebMethod]
    public static void SavePivotTable(string file, string content)
    {
        FileManager.SaveFile(file, content, FileManager.Encoding.JSON);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
        {
            DVWEB.Global.ManageNewSession(Session, Response);
        }
        else
        {
            ((ScriptManager) Master.FindControl("ScriptManager1")).EnablePageMethods = true;
            // The key guard keeps the variables from being registered twice on one page.
            if (!this.Page.ClientScript.IsStartupScriptRegistered("initPivotTableVariables"))
            {
                // JValue and JArray serialize the paths and lists as quoted, escaped JavaScript
                // literals.
                var zalviroScriptPath = new JValue(VirtualPathUtility.ToAbsolute("~/Scripts"));
                var zalviroQueryPath = new JValue(VirtualPathUtility.ToAbsolute("~/Menus/Query.ashx"));
                var zalviroPTOutputFormats = new JArray(DVOutputFormatInfo.PivotDataTable);
                var zalviroPTExtensions = new JArray(".ptd");
                var strBld = new StringBuilder();
                strBld.Append(@"<script type=""text/javascript""");
                strBld.Append(">\n  zalviroScriptPath = ");
                strBld.Append(zalviroScriptPath.ToString(Newtonsoft.Json.Formatting.None));
                strBld.Append(";\n  zalviroQueryPath = ");
                strBld.Append(zalviroQueryPath.ToString(Newtonsoft.Json.Formatting.None));
                strBld.Append(";\n  zalviroPTOutputFormats = ");
                strBld.Append(zalviroPTOutputFormats.ToString(Newtonsoft.Json.Formatting.None));
                strBld.Append(";\n  zalviroPTExtensions = ");
                strBld.Append(zalviroPTExtensions.ToString(Newtonsoft.Json.Formatting.None));
                strBld.Append(";\n</script>");
                this.Page.ClientScript.RegisterStartupScript(Page.GetType(), "initPivotTableVariables", strBld.ToString());
            }

            DVWEB.DWState.NavMenuState = DVNavMenuState.Create;
            // The projection gives the nav bar plain Text, URL and target per link; Select is
            // lazy, so it is evaluated again at DataBind and again at Last().
            var last_path = new List<MenuLink>
                {DVWEB.DWState.GetHomeRootLink(), DVWEB.DWState.GetCurrentNavMenuSectionLink(), GetCurrentPageLink()}
                .Select(lnk => new
                {
                    Text = lnk.Text,
                    URL = lnk.URL,
                    target = lnk.target
                });

            ctrlNavBar.DataSource = last_path;
            ctrlNavBar.DataBind();

            this.Page.Title = DWDisplay.BuildPageTitle(last_path.Last().Text);
        }
    }


}
