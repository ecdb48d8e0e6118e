/*
 * Shows the files of one shared-folder menu item in a grid, with a breadcrumb bar, upload refresh
 * and delete, rename and create-folder commands. Page_Load keeps the grid's link list in
 * DWState.GridItems and rebuilds it through LoadGridFileItems when the stored list no longer fits
 * the request. Every property that reads the query string (menu alias, item id, relative path,
 * date folder) parses it again on each access, and these values feed the DWDisplay.GetMenuItem
 * lookup. Each row command calls FileManager and then reloads the grid, while a static page method
 * returns an OData URL for one file.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Globalization;
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;
using ZalviRo.Web.UI.Controls;
using System.Web.Services;
using System.Web.Services.Protocols;
using DVWEB;

public partial class DVWEB_Menus_MenuShareFolder : System.Web.UI.Page
{
    /// <summary>
    /// The theme has to be set in PreInit, because ASP.NET rejects theme changes made later in the
    /// page lifecycle.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        this.Page.Theme = DWCookie.Theme;
    }

    protected override void InitializeCulture()
    {
        // The application culture is applied first, then the base page culture handling runs.
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        var gridItems = DWState.GridItems;

        // The list is rebuilt on the first request, when nothing is stored, or when
        // IsCorresponding reports that the stored list belongs to another context. Shared folders
        // are reloaded only on the first request, because the argument passed is !IsPostBack.
        if (!IsPostBack || gridItems == null || !gridItems.IsCorresponding(Context))
        {
            DWState.NavMenuState = DVNavMenuState.Browse;
            LoadGridFileItems(!this.IsPostBack);
        }

        // A postback raised by the grid carries a '|'-separated argument. For example,
        // "fileupload|a.txt|b.txt" refreshes only the entries for a.txt and b.txt, and the length
        // check requires at least one file name.
        if (Request.Form[postEventSourceID] == gridMenuItems.ClientID)
        {
            var eventArgs = Request[postEventArgumentID].Split('|');
            if (eventArgs.Length > 1 && eventArgs[0] == "fileupload")
            {
                LoadUploadedFiles(eventArgs.Skip(1).ToArray());
            }
        }

        // The breadcrumb, client script, title and page size are set up only on the first request.
        if (!IsPostBack)
        {
            string menuID = this.MenuID;
            string menuItemID = this.MenuItemID;
            var menu = DWState.DVUser.GetMenu(menuID);
            var folder = this.MenuItem;

            var leftSubSections = new List<DWMenuItems.MenuLink>
            {
                DWState.GetHomeRootLink(""),
                DWState.GetCurrentNavMenuSectionLink(""),
                DWMenuItems.GetMenuLink(menu, "")
            };

            // Union compares the anonymous objects by value on Text, URL and target, so a path
            // link that is identical to a root link appears once. The order is home, section,
            // menu, then each item on the path.
            var lnks = leftSubSections.Select(lnk => new { lnk.Text, lnk.URL, lnk.target }).Union(
                        from itm in MenuItemPath
                        select new { itm, lnk = DWMenuItems.GetMenuItemLink(menu, itm, "") } into a
                        select new { a.lnk.Text, a.lnk.URL, a.lnk.target });

            
            // A six-character name is shown as month and year joined by the current culture's date
            // separator. An eight-character name is shown as a short date. Any other length is
            // shown unchanged.
            if (DateFolder != null)
            {
                var test = DateFolder;

                switch (DateFolder.Length)
                {
                    case 6: // "yyyyMM"
                        test = DateTime.ParseExact(DateFolder, "yyyyMM", System.Globalization.CultureInfo.InvariantCulture).ToString("MM" + DateTimeFormatInfo.CurrentInfo.DateSeparator + "yyyy");
                        break;

                    case 8: // "yyyyMMdd"
                        test = DateTime.ParseExact(DateFolder, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToShortDateString();
                        break;
                }

                // The date label is added last, so it becomes the text that the page title uses
                // below.
                lnks = lnks.Concat(new[] { new {
                    Text = test,
                    URL = Context.Request.Url.ToString(),
                    target = "viewContent"
                }});
            }


            ctrlNavBar.DataSource = lnks;
            ctrlNavBar.DataBind();

            (Master.FindControl("ScriptManager1") as ScriptManager).EnablePageMethods = true;

            // The key check registers the script block only once. It exposes the allowed
            // drag-and-drop extensions as a JSON array, along with localized message strings for
            // the client code.
            if (!Page.ClientScript.IsStartupScriptRegistered("ZalviRoMenuSharedFolder"))
            {
                var sb = new StringBuilder();
                sb.Append("<script type=\"text/javascript\">\n");
                sb.Append("var _dragDropFExts = ");
                var json = JsonConvert.SerializeObject(Global.AllowDragDropFileExtensions.Split('|'));
                sb.Append(json);
                sb.Append(";\nvar _uploadNotAllowed = \"" + Resources.Resources.UploadNotAllowed + "\";\n");
                sb.Append(";\nvar _titleError = \"" + Resources.Resources.Error + "\";\n");
                sb.Append(";\nvar _resReplaceFile = \"" + Resources.Menus.ReplaceExistingFile + "\";\n");
                sb.Append(";\nvar _labOK = \"" + Resources.Resources.OK + "\";\n");
                sb.Append("</script>");
                Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "ZalviRoMenuSharedFolder", sb.ToString());
            }

            // The title comes from the last breadcrumb entry: the date label when there is one,
            // otherwise the deepest path item.
            Page.Title = DWDisplay.BuildPageTitle(lnks.Last().Text);

            gridMenuItems.PageSize = Global.GridPageSize;
        }
    }

    /// <summary>
    /// Resolves the menu, folder and selected file through GetMenuItem's ref parameters, records an
    /// access entry, builds the link list for a date folder or a plain folder, stores it and
    /// rebinds the grid.
    /// </summary>
    protected void LoadGridFileItems(bool bReloadSharedFolders)
    {
        var user = DWState.DVUser;
        
        DVBLL.DVMenu menu = null;
        DVBLL.DVMenuSharedFolderItem folder = null;
        DVBLL.DVMenuItem seclink = null;
        DVBLL.DVFileItem fileitem = null;
        DVBLL.DVFileItem selfileitem = null;
        DVBLL.DVMenuItem wmv = null;

        DWDisplay.GetMenuItem(user, user.DVMenus, MenuID, MenuItemID, RelativePath, "folder", null, null, bReloadSharedFolders, ref menu, ref folder, ref seclink, ref fileitem, ref selfileitem, ref wmv);

        // An access entry is sent only when the lookup found a shared folder.
        if (folder != null)
        {
            DVBLL.DVLeo.SendLeoMenuItemAccess(
                new DVBLL.DVLeoItemAccessParam
                {
                    Time = DateTime.Now,
                    User = DWState.DVUser.User,
                    IP = DVBLL.DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(Context.Request),
                    CnxID = DWState.LeoCnxID,
                    MenuID = MenuID,
                    MenuItemID = MenuItemID,
                    MenuItemPath = folder.ItemPath,
                    MenuItemName = folder.Text,
                    MenuItemType = "SharedFolder",
                    Url = Context.Request.Url.OriginalString
                }
            );
        }

        DWMenuItems.MenuLinkList gridItems;

        if (DateFolder != null)
        {
            // Date folders also pass the selected file item that the lookup returned.
            gridItems = DWMenuItems.GetDateFolderMenuFileItems(Context, DateFolder, menu, folder, selfileitem);
        }
        else
        {
            gridItems = DWMenuItems.GetMenuFileItems(Context, menu, folder);
        }

        // The grid is rebound only after the new list is stored.
        DWState.GridItems = gridItems;
        gridMenuItems.DataBind();
    }

    /// <summary>
    /// Refreshes only the grid entries for the given file names instead of rebuilding the whole
    /// list, and does not reload shared folders.
    /// </summary>
    protected void LoadUploadedFiles(string[] filenames)
    {
        var user = DWState.DVUser;
        DVBLL.DVMenu menu = null;
        DVBLL.DVMenuSharedFolderItem folder = null;
        DVBLL.DVMenuItem seclink = null;
        DVBLL.DVFileItem fileitem = null;
        DVBLL.DVFileItem selfileitem = null;
        DVBLL.DVMenuItem wmv = null;

        DWDisplay.GetMenuItem(user, user.DVMenus, MenuID, MenuItemID, RelativePath, "folder", null, null, false, ref menu, ref folder, ref seclink, ref fileitem, ref selfileitem, ref wmv);

        // Existing entries with a matching name are removed first, so a replaced file is not
        // listed twice. The exact-type test skips any subclass of FileLink.
        DWState.GridItems.RemoveAll(x => (x.GetType() == typeof(DWMenuItems.FileLink) && Array.IndexOf(filenames, ((DWMenuItems.FileLink)x).FileName) > -1));

        // Fresh entries for the same names are appended to the end of the list, which is why the
        // grid then moves to its last page.
        foreach (var l in DWMenuItems.GetMenuFileItems(this.Context, menu, folder).Where(x => x.GetType() == typeof(DWMenuItems.FileLink) && Array.IndexOf(filenames, ((DWMenuItems.FileLink)x).FileName) > -1).ToList())
        {
            DWState.GridItems.Add(l);
        }

        gridMenuItems.DataBind();
        // go to last page if the file was added
        gridMenuItems.PageIndex = gridMenuItems.PageCount - 1;
    }

    /// <summary>
    /// Throws if the item id is not numeric or if the item is not a folder item.
    /// </summary>
    protected DVBLL.DVMenuFolderItem MenuItemFolder
    {
        get
        {
            string menuID = MenuID;
            long id = long.Parse(MenuItemID);

            return (DVBLL.DVMenuFolderItem)DWState.DVUser.GetMenu(menuID).GetMenuItem(id);
        }
    }

    protected string MenuID
    {
        get
        {
            return DVBLL.DVQS.GetMenuAlias(Request.QueryString);
        }
    }

    protected string MenuItemID
    {
        get
        {
            return DVBLL.DVQS.GetMenuItemId(Request.QueryString);
        }
    }

    protected string RelativePath
    {
        get
        {
            // A missing path becomes the empty string, which the lookups receive.
            return DVBLL.DVQS.GetRelativePath(Request.QueryString) ?? string.Empty;
        }
    }

    protected DVBLL.DVMenuItem MenuItem
    {
        get
        {
            string menuID = MenuID;
            long id = long.Parse(MenuItemID);

            var i = DWState.DVUser.GetMenu(menuID).GetMenuItem(id, RelativePath);

            // Returns null unless the item at the relative path is a shared folder.
            return (i is DVBLL.DVMenuSharedFolderItem) ? i : null;
        }
    }

    protected string DateFolder
    {
        get
        {
            return DVBLL.DVQS.GetDateFolder(Request.QueryString);
        }
    }

    protected List<DVBLL.DVMenuItem> MenuItemPath
    {
        get
        {
            string menuID = MenuID;
            long id = long.Parse(MenuItemID);

            // This path list supplies the breadcrumb entries after the menu link.
            return DWState.DVUser.GetMenu(menuID).GetMenuItemPath(id, RelativePath);
        }
    }

    protected string CreateRelativePath(string name)
    {
        var sf = (DVBLL.DVMenuSharedFolderItem)MenuItem;

        // In a group shared folder the name is prefixed with the folder alias. With alias "team"
        // and name "docs", the result is "team/docs".
        return sf.IsGroupSharedFolder ? sf.Alias + "/" + name : name;
    }

    protected bool CanCreateFolder()
    {
        var sf = (DVBLL.DVMenuSharedFolderItem)MenuItem;

        // Creating a folder needs visible subfolders, unmasked empty directories and write access.
        return sf.DisplaySubfolders && !sf.MaskEmptyDirs && sf.CanWrite;
    }

    protected void gridMenuItems_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        try
        {
            switch (e.CommandName)
            {
                // Paging returns early, so the error label is left as it is and no reload happens
                // here.
                case "Page":
                    return;

                case "DeleteItem":
                    {
                        var qs = (string)e.CommandArgument;

                        // The command argument is a URL, and only its query string from '?' onward
                        // is passed. If there is no '?', Substring(-1) throws and the message is
                        // shown.
                        FileManager.Delete(qs.Substring(qs.IndexOf("?")));
                    }
                    break;

                case "RenameItem":
                    {
                        var qs = (string)e.CommandArgument;

                        // The rename moves the item from the old query string to a copy whose
                        // relative path is built from the name the user typed into hidUserInput.
                        qs = qs.Substring(qs.IndexOf("?"));

                        var relativePath = hidUserInput.Value;

                        var nvc = HttpUtility.ParseQueryString(qs);
                        DVBLL.DVQS.SetRelativePath(nvc, CreateRelativePath(relativePath));

                        FileManager.Move(qs, DVBLL.DVQS.BuildQS(nvc));
                    }
                    break;

                case "CreateFolder":
                    {
                        var relativePath = hidUserInput.Value;

                        // The new folder's query string starts from the current page's query
                        // string with the relative path replaced.
                        var nvc = new System.Collections.Specialized.NameValueCollection(Request.QueryString);
                        DVBLL.DVQS.SetRelativePath(nvc, CreateRelativePath(relativePath));

                        FileManager.CreateDirectory(DVBLL.DVQS.BuildQS(nvc));
                    }
                    break;
            }

            labError.Text = "";
        }
        catch (Exception ex)
        {
            // The exception message is HTML-encoded before it goes into the label.
            labError.Text = HttpUtility.HtmlEncode(ex.Message);
        }

        // The grid is reloaded, with shared folders refreshed, whether the command succeeded or
        // failed.
        LoadGridFileItems(true);
    }
    protected void gridMenuItems_RowCreated(object sender, GridViewRowEventArgs e)
    {
        var gv = sender as System.Web.UI.WebControls.GridView;

        if (e.Row.RowType == DataControlRowType.Footer)
        {
            // In the footer row, cells are merged starting at column 0.
            ZalviRo.Web.UI.Controls.GridView.MergeRowCells(gv, e.Row, 0);

            var butCreateFolder = e.Row.FindControl("butCreateFolder") as WebControl;

            if (butCreateFolder != null)
            {
                butCreateFolder.Visible = CanCreateFolder();
                // The attribute names hidUserInput's client id, the field that the CreateFolder
                // command later reads.
                butCreateFolder.Attributes["zalviro-dialogresult"] = hidUserInput.ClientID;
            }
        }
    }

    protected void SetGridViewPageSize_Click(object sender, EventArgs e)
    {
        try
        {
            int pageSize;
            // The page size changes only when auto-resize is enabled, the hidden value parses as
            // an integer, and it differs from the current size.
            if (Global.AutoResizeGridPageSize &&
                int.TryParse(hidGridViewPageSize.Value, out pageSize) &&
                pageSize != gridMenuItems.PageSize)
            {
                gridMenuItems.PageSize = pageSize;
            }
        }
        catch (Exception)
        {
            // can be ignored
        }
    }

    /// <summary>
    /// A static page method; EnableSession gives it access to session state so the current user can
    /// be resolved.
    /// </summary>
    [System.Web.Services.WebMethod(EnableSession = true)]
    public static string GetItemODataUrl(string queryString, string filename)
    {
        try
        {
            var qs = HttpUtility.ParseQueryString(queryString);
            var folder = (DVBLL.DVMenuSharedFolderItem)DWState.DVUser.GetMenu(DVBLL.DVQS.GetMenuAlias(qs)).GetMenuItem(
                long.Parse(DVBLL.DVQS.GetMenuItemId(qs)),
                DVBLL.DVQS.GetRelativePath(qs));
            // First throws when no file in the folder has that name, and the catch below turns
            // that into a fault.
            var item = folder.FileItems.First(x => x.FileName == filename);

            return DVBLL.DVOData.GetSharedFolderWFVODataUrl(DWState.DVUser, folder, item);
        }
        catch (Exception ex)
        {
            // Every failure, including a bad cast or parse, reaches the caller as a SOAP server
            // fault carrying the original message.
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

}
