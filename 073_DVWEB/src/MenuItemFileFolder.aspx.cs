/*
 * Shows one folder of files inside a shared-folder menu item as a paged grid, with a breadcrumb
 * bar and commands to delete, rename, upload and create folders. Page_Load rebuilds the grid list
 * through LoadGridFileItems when the cached list in DWState.GridItems is missing or stale. It also
 * merges newly uploaded files into that list when the grid posts a "fileupload" event. Grid
 * commands run through FileManager and then reload the list. The menu, item, path and date folder
 * all come from the query string, and the resolved folder item is kept in ViewState between
 * postbacks. Two static page methods return OData URLs for named files in the folder.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using DVBLL;
using ZalviRo.Web.UI.Controls;
using DVWEB;
using System.Web.Services;
using System.Web.Services.Protocols;
using DVBLL.DVBLL_Global;

public partial class DVWEB_Menus_MenuItemFileFolder : System.Web.UI.Page
{
    #region properties
    /// <summary>
    /// Folder item resolved by LoadGridFileItems, kept in ViewState so MenuFileItemPath can still
    /// read it on postbacks; it must be serializable to survive the round trip.
    /// </summary>
    private DVFileItem FileItem
    {
        get { return (DVFileItem) ViewState["_DVFileItem"]; }
        set { ViewState["_DVFileItem"] = value;}
    }
    #endregion

    /// <summary>
    /// The theme can only be assigned during PreInit, before controls are built.
    /// </summary>
    protected void Page_PreInit(Object sender, EventArgs e)
    {
        Page.Theme = DWCookie.Theme;
    }
    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }
    protected void Page_Load(Object sender, EventArgs e)
    {
        DWMenuItems.MenuLinkList gridfileitems = DWState.GridItems;
        // The list is rebuilt on the first request, or whenever the session's cached list is
        // missing or belongs to another page or context, such as after navigating elsewhere in the
        // same session.
        if (!IsPostBack || gridfileitems == null || !(gridfileitems.IsCorresponding(Context)))
        {
            DWState.NavMenuState = DVNavMenuState.Browse;
            LoadGridFileItems(!IsPostBack);
        }

        // postEventSourceID and postEventArgumentID are the Page constants for __EVENTTARGET and
        // __EVENTARGUMENT. A client postback raised on the grid with an argument like
        // "fileupload|a.txt|b.txt" reloads only those two files.
        if (Request.Form[postEventSourceID] == gridMenuItems.ClientID)
        {
            string[] eventArgs = Request[postEventArgumentID].Split('|');
            if (eventArgs.Length > 1)
            {
                if (eventArgs[0] == "fileupload")
                {
                    LoadUploadedFiles(eventArgs.Skip(1).ToArray());
                }
            }
        }

        // Breadcrumbs, scripts and title are built only on the first request; postbacks keep them
        // from view state.
        if (IsPostBack)
        {
            return;
        }
        
		string MenuID = this.MenuID;
        DVMenu Menu = DWState.DVUser.GetMenu(MenuID);

        string menuitemID = MenuItemID;
        DVMenuItem menuItem = MenuItem;

        List<DWMenuItems.MenuLink> links = new List<DWMenuItems.MenuLink>();

        // In calendar-toolbar mode (nav=2) the bar holds a single link. It points to the last menu
        // item when there is no relative path, and to the last file folder otherwise.
        if (!CalendarToolbar)
        {
            links.Add(DWState.GetHomeRootLink());
            links.Add(DWState.GetCurrentNavMenuSectionLink());
            links.Add(DWMenuItems.GetMenuLink(Menu));
        }
        else
        {
            if (RelativePath == string.Empty)
            {
                DVMenuItem item = MenuItemPath.Last();
                links.Add(DWMenuItems.GetMenuItemLink(Menu, item, "", Request));
            }
            else
            {
                DVFileItem fileItem = MenuFileItemPath.Last();
                links.Add(DWMenuItems.GetMenuFileItemLink(Menu, menuItem, fileItem, "", Request));
            }
        }

        // Anonymous objects with the same member names and types share one type, so the later
        // Union and Concat calls can combine the sequences. Union also drops duplicate entries by
        // value.
        var returnSource = links.Select(lnk => new { Text = lnk.Text, Url = lnk.URL, target = lnk.target });

        if (!CalendarToolbar)
            returnSource = returnSource.Union(MenuItemPath.Select(
                itm => new { item = itm, link = DWMenuItems.GetMenuItemLink(Menu, itm) }
                ).Select(a => new { Text = a.link.Text, Url = a.link.URL, target = a.link.target })
            ).Union(MenuFileItemPath.Select(
                fileItem => new { fileitem = fileItem, link = DWMenuItems.GetMenuFileItemLink(Menu, menuItem, fileItem) }
                ).Select(a => new { Text = a.link.Text, Url = a.link.URL, target = a.link.target })
            );

        if (this.DateFolder != null)
        {
            string dateFolderTitle = this.DateFolder;
            // Six characters are read as year and month and shown as month and year joined by the
            // current culture's date separator. Eight characters become a culture short date. Any
            // other length keeps the raw text.
            switch (this.DateFolder.Length)
            {
                case 6:
                    dateFolderTitle = DateTime.ParseExact(this.DateFolder, "yyyyMM", System.Globalization.CultureInfo.InvariantCulture).ToString(@"MM" + System.Globalization.DateTimeFormatInfo.CurrentInfo.DateSeparator + @"yyyy");
                    break;

                case 8:
                    dateFolderTitle = DateTime.ParseExact(this.DateFolder, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture).ToShortDateString();
                    break;

                default:
                    break;
            }

            // The date folder is appended as the final crumb, linking back to the current URL.
            returnSource = returnSource.Concat(new[] { new { Text = dateFolderTitle, Url = this.Context.Request.Url.ToString(), target = "viewContent" } });
        }

        ctrlNavBar.DataSource = returnSource;
        ctrlNavBar.DataBind();

        if (this.CalendarToolbar)
        {
            (ctrlNavBar as NavBarControl).ShowCurrentUserCtrl = false;
            (ctrlNavBar as NavBarControl).ShowFavoriteButton = false;
        }

        ((ScriptManager)Master.FindControl("ScriptManager1")).EnablePageMethods = true;

        // The startup script is emitted once per page under this key. It declares client globals:
        // the allowed drag-and-drop extensions, taken from a '|'-separated setting and turned into
        // a JSON array, plus localized messages used by the upload dialogs.
        if (!Page.ClientScript.IsStartupScriptRegistered("ZalviRoMenuItemFileFolder"))
        {
            var script = new StringBuilder();
            script.Append("<script type=\"text/javascript\">\n");
            script.Append("var _dragDropFExts = ");
            string s = Newtonsoft.Json.JsonConvert.SerializeObject(DVWEB.Global.AllowDragDropFileExtensions.Split(new char[] { '|' }));
            script.Append(s);
            script.Append(@";
var _uploadNotAllowed = """ + Resources.Resources.UploadNotAllowed + "\";\n");
            script.Append(@";
var _titleError = """ + Resources.Resources.Error + "\";\n");
            script.Append(@";
var _resReplaceFile = """ + Resources.Menus.ReplaceExistingFile + "\";\n");
            script.Append(@";
var _labOK = """ + Resources.Resources.OK + "\";\n");

            script.Append(@"</script>");

            Page.ClientScript.RegisterStartupScript(Page.GetType(), "ZalviRoMenuItemFileFolder", script.ToString());
        }
        // The page title uses the text of the last breadcrumb, which is the deepest location
        // shown.
        Page.Title = DWDisplay.BuildPageTitle(returnSource.Last().Text);

        gridMenuItems.PageSize = Global.GridPageSize;
	}
    /// <summary>
    /// Resolves menu, shared-folder item and folder from the query string, records the access, then
    /// caches the folder's listing in DWState.GridItems and binds the grid. When
    /// bReloadSharedFolders is true, it asks GetMenuItem to reload shared folders.
    /// </summary>
    protected void LoadGridFileItems(bool bReloadSharedFolders)
    {
        DVUser User = DWState.DVUser;
        DVMenu dvmenu = null; DVMenuSharedFolderItem sfitem = null;
        DVMenuItem menuitem = null;
        DVFileItem folderitem = null, itemcontainer = null;
        DVMenuItem refSharedFolderItem = null;
        DWDisplay.GetMenuItem(User, User.DVMenus,
            MenuID, MenuItemID, RelativePath, "folder", null, null, bReloadSharedFolders,
            ref dvmenu, ref sfitem, ref menuitem, ref folderitem, ref itemcontainer, ref refSharedFolderItem);
            
        // Stored before anything else reads FileItem, since MenuFileItemPath depends on it.
        this.FileItem = folderitem;

        // An access record is sent only when a folder was actually resolved.
        if (folderitem != null)
            DVLeo.SendLeoMenuItemAccess(new DVLeoItemAccessParam
            {
                Time = DateTime.Now,
                User = DWState.DVUser.User,
                IP = DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(Context.Request),
                CnxID = DWState.LeoCnxID,
                MenuID = MenuID,
                MenuItemID = MenuItemID,
                MenuItemPath = folderitem.ItemPath,
                MenuItemName = folderitem.DisplayName,
                MenuItemType = "FileFolder",
                Url = Context.Request.Url.OriginalString
            });

        DWMenuItems.MenuLinkList menuList;
        // A date folder in the query string switches to the date-based listing of the same
        // container.
        if (this.DateFolder != null)
        {
            menuList = DWMenuItems.GetDateFolderMenuFileItems(Context, DateFolder, dvmenu, sfitem, itemcontainer);
        }
        else
        {
            menuList = DWMenuItems.GetMenuFileItems(Context, dvmenu, sfitem, itemcontainer);
        }

        DWState.GridItems = menuList;
        this.gridMenuItems.DataBind();
    }
    /// <summary>
    /// Merges freshly uploaded files into the cached grid list without rebuilding it. Any existing
    /// rows with the same file names are dropped and replaced by newly read links, so re-uploading
    /// a file does not duplicate its row.
    /// </summary>
    protected void LoadUploadedFiles(string[] filenames)
    {
        DVUser User = DWState.DVUser;
        DVMenu dvmenu = null; DVMenuSharedFolderItem sfitem = null;
        DVMenuItem menuitem = null;
        DVFileItem folderitem = null, itemcontainer = null;
        DVMenuItem refSharedFolderItem = null;
        DWDisplay.GetMenuItem(User, User.DVMenus,
            MenuID, MenuItemID, RelativePath, "folder", null, null, false, ref dvmenu, ref sfitem, ref menuitem,
            ref folderitem, ref itemcontainer, ref refSharedFolderItem);

        //remove current files, they are being reloaded
        DWState.GridItems.RemoveAll(x => x.GetType() == typeof(DWMenuItems.FileLink) && Array.IndexOf(filenames, ((DWMenuItems.FileLink)x).FileName) > -1);

        // The full folder listing is read and then filtered down to only the uploaded names. Only
        // exact FileLink entries match, not subclasses or other link types.
        var newLinks = DWMenuItems.GetMenuFileItems(Context, dvmenu, sfitem, itemcontainer).Where(x => x.GetType() == typeof(DWMenuItems.FileLink) && Array.IndexOf(filenames, ((DWMenuItems.FileLink)x).FileName) > -1).ToList();
        foreach (var file in newLinks)
        {
            DWState.GridItems.Add(file);
        }
        gridMenuItems.DataBind();
        // The reloaded files were appended to the end of the list, so the grid jumps to its last
        // page to show them.
        gridMenuItems.PageIndex = gridMenuItems.PageCount - 1;
    }
    /// <summary>
    /// Turns a path into a class-name-friendly token, for example "a.b/c" becomes "a_d_b_sl_c", and
    /// null becomes "_null_".
    /// </summary>
    private string String2HTMLclassname(string s)
    {
        if (s == null)
            return "_null_";
        return s.Replace(".", "_d_").Replace("/", "_sl_");
    }
    /// <summary>
    /// Breadcrumb chain of file folders inside a shared-folder item, built from the ViewState
    /// folder item. Any other item type yields null.
    /// </summary>
    protected List<DVBLL.DVFileItem> MenuFileItemPath
    {
        get
        {
            string MenuID = this.MenuID;
            long menuitemID = Int64.Parse(MenuItemID);
            DVMenuItem menuItem = DWState.DVUser.GetMenu(MenuID).GetMenuItem(menuitemID, RelativePath);

            if (menuItem is DVMenuSharedFolderItem)
            {
                DVMenuSharedFolderItem sfMenuItem = (DVMenuSharedFolderItem)menuItem;
                string relativePath = RelativePath;
                if( sfMenuItem.IsGroupSharedFolder ) relativePath = DVMenuSharedFolderItem.PathRemoveComponent(RelativePath, 0);
                return sfMenuItem.GetPathMenuItems(FileItem);
            }
            return null;
        }
    }
    /// <summary>
    /// Returns the current menu item only when it is a shared-folder item, else null;
    /// CreateRelativePath and CanCreateFolder cast it without checking.
    /// </summary>
    protected DVMenuItem MenuItem
    {
        get
        {
            string MenuID = this.MenuID;
            long menuitemID = Int64.Parse(MenuItemID);
            DVMenuItem menuItem = DWState.DVUser.GetMenu(MenuID).GetMenuItem(menuitemID, RelativePath);

            if (menuItem is DVMenuSharedFolderItem)
            {
                return menuItem;
            }
            return null;
        }
    }
    /// <summary>
    /// Resolves the folder the page is showing. For a group shared folder, the first path component
    /// is stripped before lookup.
    /// </summary>
    protected DVFileItem MenuFileItem
    {
        get
        {
            string MenuID = this.MenuID;
            long menuitemID = Int64.Parse(MenuItemID);
            DVMenuItem menuItem = DWState.DVUser.GetMenu(MenuID).GetMenuItem(menuitemID, RelativePath);

            if (menuItem is DVMenuSharedFolderItem)
            {
                DVMenuSharedFolderItem sfMenuItem = (DVMenuSharedFolderItem)menuItem;
                string relativePath = RelativePath;
                if (sfMenuItem.IsGroupSharedFolder) relativePath = DVMenuSharedFolderItem.PathRemoveComponent(RelativePath, 0);
                return sfMenuItem.GetMenuItem(relativePath, DWState.DVUser);
            }
            return null;
        }
    }
    protected List<DVBLL.DVMenuItem> MenuItemPath
    {
        get
        {
            string MenuID = this.MenuID;
            long menuitemID = Int64.Parse(MenuItemID);
            return DWState.DVUser.GetMenu(MenuID).GetMenuItemPath(menuitemID, RelativePath);
        }
    }
    protected string MenuID
    {
        get { return DVQS.GetMenuAlias(Request.QueryString); }
    }
    protected string MenuItemID
    {
        get { return DVQS.GetMenuItemId(Request.QueryString); }
    }
    protected string RelativePath
    {
        get { return DVQS.GetRelativePath(Request.QueryString); }
    }
    protected string DateFolder
    {
        get { return DVQS.GetDateFolder(Request.QueryString); }
    }
    protected bool CalendarToolbar
    {
        get { return DVQS.GetNav(Request.QueryString) == "2"; }
    }


    /// <summary>
    /// Rejects empty names, "." and "..", invalid file-name characters and any slash, then joins
    /// the name under the current folder. With RelPath "docs" and name "new" the result is
    /// "docs/new". In a group shared folder with alias "g" it becomes "g/docs/new", restoring the
    /// component MenuFileItem stripped.
    /// </summary>
    protected string CreateRelativePath(string name)
    {
        if (String.IsNullOrEmpty(name) || name.Trim() == "." || name.Trim() == ".."
            || name.IndexOfAny(System.IO.Path.GetInvalidFileNameChars()) >= 0
            || name.IndexOf('/') >= 0 || name.IndexOf('\\') >= 0)
        {
            throw new ArgumentException("Invalid name: " + name);
        }
        string newFolderRelativePath = this.MenuFileItem.RelPath + "/" + name;
        DVMenuSharedFolderItem sfMenuItem = (DVMenuSharedFolderItem)this.MenuItem;
        if (sfMenuItem.IsGroupSharedFolder)
        {
            return sfMenuItem.Alias + "/" + newFolderRelativePath;
        }
        return newFolderRelativePath;
    }
    /// <summary>
    /// Folder creation needs subfolders to be displayed, empty directories not to be masked, and
    /// write access.
    /// </summary>
    protected bool CanCreateFolder()
    {
        DVMenuSharedFolderItem sfMenuItem = (DVMenuSharedFolderItem)this.MenuItem;
        return sfMenuItem.DisplaySubfolders && !sfMenuItem.MaskEmptyDirs && sfMenuItem.CanWrite;
    }
    protected void gridMenuItems_RowCommand(object sender, GridViewCommandEventArgs e)
    {
        try
        {
            switch (e.CommandName)
            {
                // Paging is handled by the grid itself, so the label and list are left untouched.
                case "Page":
                    return;
                case "DeleteItem":
                    {  
                        var path = (string)e.CommandArgument;
                        // The command argument is a URL. Only its query string, starting at '?',
                        // is passed on to identify the item.
                        FileManager.Delete(path.Substring(path.IndexOf("?")));
                    }
                    break;
                case "RenameItem":
                    {
                        var path = (string)e.CommandArgument;
                        string url = path.Substring(path.IndexOf("?"));

                        // Filled on the client by the dialog tied to the button via
                        // zalviro-dialogresult.
                        string name = hidUserInput.Value;
                        // The item's own query string is copied, and only its relative path is
                        // replaced by the new name, producing the move target.
                        NameValueCollection coll = HttpUtility.ParseQueryString(url);
                        DVQS.SetRelativePath(coll, CreateRelativePath(name));
                        FileManager.Move(url, DVQS.BuildQS(coll) );
                    }
                    break;
                case "CreateFolder":
                    {
                        string name = hidUserInput.Value;
                        // A new folder is addressed from the page's own query string, with the
                        // relative path pointing to the new name inside the current folder.
                        NameValueCollection coll = new NameValueCollection(Request.QueryString);
                        DVQS.SetRelativePath(coll, CreateRelativePath(name));
                        FileManager.CreateDirectory(DVQS.BuildQS(coll));
                    }
                    break;
            }
            // A successful command clears any earlier error. A failure shows the HTML-encoded
            // exception message instead.
            labError.Text = "";
        }
        catch (Exception ex)
        {
            labError.Text = HttpUtility.HtmlEncode(ex.Message);
        }
        // Every non-paging command reloads the list, with shared folders refreshed, whether it
        // succeeded or not.
        this.LoadGridFileItems(true);
    }
    protected void gridMenuItems_RowCreated(object sender, GridViewRowEventArgs e)
    {
        System.Web.UI.WebControls.GridView gv = sender as System.Web.UI.WebControls.GridView;
        if (e.Row.RowType == DataControlRowType.Footer)
        {
            // Footer cells are merged into one starting at column 0, leaving room for the
            // create-folder button.
            ZalviRo.Web.UI.Controls.GridView.MergeRowCells(gv, e.Row, 0);

            WebControl butCreateFolder = e.Row.FindControl("butCreateFolder") as WebControl;
            if (butCreateFolder != null)
            {
                butCreateFolder.Visible = CanCreateFolder();

                // Tells the client dialog which hidden field to fill with the typed name, read
                // back as hidUserInput in RowCommand.
                butCreateFolder.Attributes["zalviro-dialogresult"] = hidUserInput.ClientID;
            }
        }
    }
    protected void SetGridViewPageSize_Click(object sender, EventArgs e)
    {
        try
        {
            int newPageSize;
            // The client writes its computed page size into the hidden field. It is applied only
            // when auto-resize is enabled, the value parses and it differs from the current size.
            // Any error leaves the size unchanged.
            if (DVWEB.Global.AutoResizeGridPageSize && Int32.TryParse(hidGridViewPageSize.Value, out newPageSize) && newPageSize != gridMenuItems.PageSize)
            {
                gridMenuItems.PageSize = newPageSize;
            }
        }
        catch (Exception)
        { }
    }

    /// <summary>
    /// Client page method, callable because Page_Load enables page methods on the ScriptManager. It
    /// resolves the same folder from a query string and returns one URL per file name, in the order
    /// given.
    /// </summary>
    [WebMethod(EnableSession=true)]
    public static List<string> GetItemsODataUrl(string queryString, string[] filenames)
    {
        try
        {
            System.Collections.Specialized.NameValueCollection qs = System.Web.HttpUtility.ParseQueryString(queryString);
            DVMenuSharedFolderItem sfMenuItem = (DVMenuSharedFolderItem)DWState.DVUser.GetMenu(DVQS.GetMenuAlias(qs))
                                                    .GetMenuItem(Int64.Parse(DVQS.GetMenuItemId(qs)), DVQS.GetRelativePath(qs));

            string relativePath = DVQS.GetRelativePath(qs);
            // For group shared folders the first path component is removed, matching MenuFileItem.
            if (sfMenuItem.IsGroupSharedFolder) relativePath = DVMenuSharedFolderItem.PathRemoveComponent(relativePath, 0);

            DVBLL.DVFileItem folderItem = sfMenuItem.GetFolderItem( DWState.DVUser, relativePath );

            List<string> urls = new List<string>();
            foreach (string filename in filenames)
            {
                // First throws when a name is missing. That error, like every other, reaches the
                // client as a server-fault SoapException carrying the message.
                var fileItem = folderItem.Items.First(x => x.FileName == filename);
                var url = DVOData.GetSharedFolderWFVODataUrl(DWState.DVUser, sfMenuItem, fileItem);
                urls.Add(url);
            }
            return urls;
        }
        catch (Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }
    /// <summary>
    /// Single-file form of GetItemsODataUrl, with the same lookup and the same error conversion.
    /// </summary>
    [WebMethod(EnableSession = true)]
    public static string GetItemODataUrl(string queryString, string filename)
    {
        try
        {
            System.Collections.Specialized.NameValueCollection qs = System.Web.HttpUtility.ParseQueryString(queryString);
            DVMenuSharedFolderItem sfMenuItem = (DVMenuSharedFolderItem)DWState.DVUser.GetMenu(DVQS.GetMenuAlias(qs))
                                                    .GetMenuItem(Int64.Parse(DVQS.GetMenuItemId(qs)), DVQS.GetRelativePath(qs));

            string relativePath = DVQS.GetRelativePath(qs);
            if (sfMenuItem.IsGroupSharedFolder) relativePath = DVMenuSharedFolderItem.PathRemoveComponent(relativePath, 0);

            DVBLL.DVFileItem folderItem = sfMenuItem.GetFolderItem(DWState.DVUser, relativePath);

            var fileItem = folderItem.Items.First(x => x.FileName == filename);
            var url = DVOData.GetSharedFolderWFVODataUrl(DWState.DVUser, sfMenuItem, fileItem);
            return url;
        }
        catch (Exception ex)
        {
            throw new SoapException(ex.Message, SoapException.ServerFaultCode);
        }
    }

}
