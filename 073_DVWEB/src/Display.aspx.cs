/*
 * Dispatches display requests by redirect and never renders content itself. A request carrying a
 * schedule name goes to the schedule runner: to the page when exec is not '1', or to the handler
 * with exec removed. Any other request is resolved to menu objects from the query string.
 * BuildURLShortcut turns those objects into a target URL and query string. The exec, save-output,
 * nav and content flags then swap the target page for the matching handler before the redirect.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using ZalviRo.Web;

using DVBLL;
using DVWEB;
using ZalviRo.Web.Protocol;
using ZalviRo.Web.UI.Controls;
using ZalviRo;
using DVWEBRES = Resources.Resources;

public partial class Display : System.Web.UI.Page
{
    protected void Page_PreInit(object sender, EventArgs e)
    {
        this.Page.Theme = DWCookie.Theme;

        string url;
        NameValueCollection qs;

        //if launched by Scheduled task
        if (DVQS.GetScheduleName(Request.QueryString) != null)
        {
            //check if it should be rendered with executing the task or not
            if (DVQS.GetExec(Request.QueryString) != "1") // exec disabled
            {
                url = "~/Tasks/RunSchedule.aspx";
                qs = Request.QueryString;
            }
            else //exec enabled
            {
                url = "~/Tasks/RunSchedule.ashx";
                // Request.QueryString is read-only, so it is copied through ParseQueryString
                // before RemoveExec edits it.
                qs = HttpUtility.ParseQueryString(Request.QueryString.ToString());
                DVQS.RemoveExec(qs);
            }

            // Scheme, credentials, host and port of the current request are joined with the
            // application-absolute path and the rebuilt query string.
            var absoluteUrl = ZalviroUri.GetSchemeUserPasswordHostAndPort(HttpContext.Current.Request.Url) + VirtualPathUtility.ToAbsolute(url) + DVQS.BuildQS(qs);
            Response.Redirect(absoluteUrl);
            Response.End();

            return;
        }

        DVUser user = DWState.DVUser;

        //Get Type of object
        DVMenu menu = null;
        DVMenuSharedFolderItem shared = null;
        DVMenuItem menuItem = null, menuFileItem = null;
        DVFileItem folderFileItem = null, selectedFileItem = null;
        DWDisplay.GetMenuItemFromQS(user, user.DVMenus, Request.QueryString, false, ref menu, ref shared, ref menuItem, ref folderFileItem, ref selectedFileItem, ref menuFileItem);

        //Get Format of object
        string format = "", desformat = "";
        NameValueCollection newqs = null;
        DWOutputFormatInfo desinfo;
        DVMenuExeItem exe;
        // Output format info is parsed only for executable items, with preview always included and
        // the cube option added when the cookie enables it; other items pass null.
        if (menuFileItem is DVMenuExeItem)
        {
            exe = (DVMenuExeItem)menuFileItem;
            DWOutputFormatParseOptions options = DWOutputFormatParseOptions.IncludePreview;
            if (DWCookie.OWCCubeEnabled)
                options |= DWOutputFormatParseOptions.OWCCubeEnabled;
            desinfo = DWOutputFormatInfo.Parse(DVQS.GetFormat(Request.QueryString),DVQS.GetOptions(Request.QueryString),exe,options);
        }
        else
        {
            exe = null;
            desinfo = null;
        }

        DWDisplay.BuildURLShortcut(
            ZalviroUri.GetSchemeUserPasswordHostAndPort(Request.Url)
            ,menu
            ,menuItem, selectedFileItem
            , exe
            , false, DWShortcutMode.Standard, desinfo
            , ref newqs, out desformat);

        // The order of these rewrites matters. Exec turns ShowParameters.aspx into Display.aspx,
        // which a later rule can still change: exec=1 with save-output turns a ShowParameters.aspx
        // target into Download.ashx.
        if (DVQS.GetExec(Request.QueryString) == "1" && desformat.EndsWith("ShowParameters.aspx"))
            desformat = desformat.Replace("ShowParameters.aspx", "Display.aspx"); 

        if (DVQS.GetSaveOutput(Request.QueryString) && desformat.EndsWith("Display.aspx"))
            desformat = desformat.Replace("Display.aspx", "Download.ashx");

        // When nav is '0' or content is '1', a Display.aspx target becomes the Display.ashx
        // handler; a target already rewritten to Download.ashx is left alone.
        if (DVQS.GetNav(Request.QueryString) == "0" || DVQS.GetContent(Request.QueryString) == "1") //Launch iframe
        {
            if (desformat.EndsWith("Display.aspx"))
                desformat = desformat.Replace("Display.aspx", "Display.ashx");
        }
        Response.Redirect(desformat + DVQS.BuildQS(newqs));
        Response.End();
    } 
}
