/*
 * Redirect-only page that never renders content itself. A request naming a schedule is sent to the
 * RunSchedule page, or, when exec is "1", to its handler with the exec flag removed. Otherwise the
 * query string is resolved to a menu item, and an output format is parsed for executable items. A
 * shortcut URL is then built, its target page is rewritten according to the exec, save-output, nav
 * and content flags, and the browser is redirected there.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using DVBLL;
using DVWEB;
using ZalviRo;
using ZalviRo.Security.Cryptography;
using ZalviRo.Web.Protocol;

public partial class Display : System.Web.UI.Page
{
    protected void Page_PreInit(object sender, EventArgs e)
    {
        Page.Theme = DWCookie.Theme;

        // Handle schedules

        if (DVBLL.DVQS.GetScheduleName(Request.QueryString) != null)
        {
            String scriptName;
            NameValueCollection queryString;

            if (DVBLL.DVQS.GetExec(Request.QueryString) != "1")
            {
                scriptName = "~/Tasks/RunSchedule.aspx";
                queryString = Request.QueryString;
            }
            else
            {
                scriptName = "~/Tasks/RunSchedule.ashx";
                // Request.QueryString is read-only, so an editable copy is parsed from its string
                // form before exec is removed.
                queryString = HttpUtility.ParseQueryString(Request.QueryString.ToString());
                DVBLL.DVQS.RemoveExec(queryString);
            }

            // Absolute URL from the request's scheme, user info, host and port, plus the
            // application-relative script path and the rebuilt query string.
            String URL = ZalviroUri.GetSchemeUserPaswordHostAndPort(HttpContext.Current.Request.Url)
                       + VirtualPathUtility.ToAbsolute(scriptName)
                       + DVBLL.DVQS.BuildQS(queryString);

            Response.Redirect(URL);
            Response.End();
            return;
        }

        // If not scheduled, use menus

        DVMenu menu = null; DVMenuSharedFolderItem shared = null; DVMenuItem menuItem = null; DVFileItem fileItem = null, fileItemCatalog = null; DVMenuItem exe = null;
        DVUser user = DWState.DVUser;
        DWDisplay.GetMenuItemFromQS(user, user.DVMenus, Request.QueryString, false,
                                    ref menu, ref shared, ref menuItem, ref fileItem, ref fileItemCatalog, ref exe);

        String URLShortcut = "";
        NameValueCollection additionalQueryParameters = null;

        DWOutputFormatInfo dwFmt;

        if (exe is DVMenuExeItem)
        {
            DVMenuExeItem dvme = (DVMenuExeItem)exe;

            // Both branches include the preview option; the cube option is added only when the
            // cookie enables it. Items that are not executables get no format.
            if (DWCookie.OWCCubeEnabled == true)
            {
                dwFmt = DWOutputFormatInfo.Parse(DVQS.GetFormat(Request.QueryString), DVQS.GetOptions(Request.QueryString),
                                                dvme, DWOutputFormatParseOptions.IncludePreview | DWOutputFormatParseOptions.OWCCubeEnabled);
            }
            else
            {
                dwFmt = DWOutputFormatInfo.Parse(DVQS.GetFormat(Request.QueryString), DVQS.GetOptions(Request.QueryString),
                                                dvme, DWOutputFormatParseOptions.IncludePreview);
            }
        }
        else
        {
            dwFmt = null;
        }

        // Produces the target URL and may fill additionalQueryParameters, which are appended to it
        // at the redirect.
        DWDisplay.BuildURLShortcut(ZalviroUri.GetSchemeUserPaswordHostAndPort(Request.Url),
                                    menu, menuItem, fileItemCatalog, exe as DVMenuExeItem,
                                    false, DWShortcutMode.Standard, dwFmt,
                                    ref additionalQueryParameters, out URLShortcut);

        // The rewrites are chained, and each one tests the result of the one before. For example,
        // exec=1 turns ShowParameters.aspx into Display.aspx, and save-output then turns that into
        // Download.ashx, so nav=0 no longer applies. Without save-output, nav=0 ends on
        // Display.ashx.
        if (DVBLL.DVQS.GetExec(Request.QueryString) == "1" && URLShortcut.EndsWith("ShowParameters.aspx") == true)
        {
            URLShortcut = URLShortcut.Replace("ShowParameters.aspx", "Display.aspx");
        }

        if (DVBLL.DVQS.GetSaveOutput(Request.QueryString) == true && URLShortcut.EndsWith("Display.aspx") == true)
        {
            URLShortcut = URLShortcut.Replace("Display.aspx", "Download.ashx");
        }

        if (DVBLL.DVQS.GetNav(Request.QueryString) == "0" || DVBLL.DVQS.GetContent(Request.QueryString) == "1")
        {
            if (URLShortcut.EndsWith("Display.aspx") == true)
            {
                URLShortcut = URLShortcut.Replace("Display.aspx", "Display.ashx");
            }
        }

        Response.Redirect(URLShortcut + DVBLL.DVQS.BuildQS(additionalQueryParameters));
        Response.End();
    }
}
