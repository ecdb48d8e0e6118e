/*
 * Shows the contents of a folder reached through a menu item, as a paged grid of file items under
 * a breadcrumb bar. Page_Load calls LoadGridFileItems on first load, or on a postback whose cached
 * DWState.GridItems no longer correspond to the request. LoadGridFileItems resolves the menu,
 * shared folder and file item from query-string values, keeps the file item in ViewState and the
 * grid rows in DWState. Breadcrumbs and title are built on first load only, after that call has
 * filled the folder and FileItem they need. The query-string properties are re-read on every
 * access.
 */
using System;
using System.Linq;
using System.Web.UI.WebControls;

using DVBLL;

namespace DVWEB.Menus
{
  public partial class WFVFolder : System.Web.UI.Page
  {
    protected void Page_PreInit(object sender, EventArgs e)
    {
      // Page.Theme may only be set during PreInit, so the cookie theme is applied here.
      Page.Theme = DWCookie.Theme;
    }

    protected override void InitializeCulture()
    {
      // Culture is set up before the base call so the page's culture handling sees it.
      DWWebInfo.InitializeCulture();
      base.InitializeCulture();
    }

    protected void Page_Load(object sender, EventArgs e)
    {
      if (IsPostBack)
        Global.ManageNewSession(Session, Response);

      DVMenuItem uiMenuFolder = null;

      // Are we recreating page (postback) or creating it after following a link from a reference page?
      // In the latter case we need to refresh GridItems
      if (!IsPostBack || DWState.GridItems == null || !(DWState.GridItems.IsCorresponding(Context)))
      {
        // Reloading the grid also puts the navigation menu back into browse mode.
        DWState.NavMenuState = DVNavMenuState.Browse;
        // Shared folders are reloaded only on first load, not when a postback merely finds stale
        // grid items; on first load this always runs, so uiMenuFolder is filled before the
        // breadcrumbs use it.
        LoadGridFileItems(!IsPostBack, ref uiMenuFolder);
      }
      // Breadcrumbs and title are not rebuilt on postbacks.
      if (IsPostBack)
        return;

      // Specific item or blank (root) group we want to see

      string ss_MenuID = MenuID;

      // Set of breadcrumb links leading to the page we're creating
      DVMenu ss_Menu = DWState.DVUser.GetMenu(ss_MenuID);
      // Union drops links whose Text, URL and target are all equal, so a menu item link identical
      // to the menu link appears once. A null file path becomes an empty sequence. The query is
      // deferred, so binding and Last() each re-run the link lookups.
      var pLinks = new[] { DWState.GetHomeRootLink(),
                           DWState.GetCurrentNavMenuSectionLink(),
                           DWMenuItems.GetMenuLink(ss_Menu) }
                  .Select(lnk => new { lnk.Text, lnk.URL, lnk.target })
                  .Union(MenuItemPath.Select(itm => new { Item = itm, Link = DWMenuItems.GetMenuItemLink(ss_Menu, itm) })
                                     .Select(a => new { a.Item.Text, a.Link.URL, a.Link.target }))
                  .Union((MenuFileItemPath ?? Enumerable.Empty<DVFileItem>()).Select(fileItem => new { Item = fileItem, Link = DWMenuItems.GetMenuFileItemLink(ss_Menu, uiMenuFolder, fileItem) })
                                         .Select(a => new { a.Item.Text, a.Link.URL, a.Link.target }));
      ctrlNavBar.DataSource = pLinks;
      ctrlNavBar.DataBind();

      // The list always starts with three fixed links, so Last() has an element; it is the deepest
      // breadcrumb.
      Page.Title = DWDisplay.BuildPageTitle(pLinks.Last().Text);
    }

    protected void LoadGridFileItems(bool bReloadSharedFolders, ref DVMenuItem uiMenuFolder)
    {
      // grid loading parameters
      var dvUserDataPath = DWState.DVUser;
      var dvMenus = dvUserDataPath.DVMenus;

      DVMenu ss_Menu = null;
      DVMenuSharedFolderItem ss_MenuSharedFolderItem = null;
      DVFileItem ss_MenuFolder = null;
      DVFileItem ss_FileItem = null;
      DVMenuItem ss_MenuItem = null;

      // Fills the menu, shared folder, UI folder, folder, file item and menu item through the ref
      // arguments from the query-string values.
      DWDisplay.GetMenuItem(dvUserDataPath, dvMenus, MenuID, MenuItemID, FileItemID, FileItemType, WFVItemType, WFVItemName,
                      bReloadSharedFolders,
                      ref ss_Menu, ref ss_MenuSharedFolderItem, ref uiMenuFolder,
                      ref ss_MenuFolder, ref ss_FileItem, ref ss_MenuItem);
      // Kept in ViewState so MenuFileItemPath can read it on later requests without resolving it
      // again.
      FileItem = ss_FileItem;
      // An access event is sent only when a file item was resolved, with the request URL and
      // client address.
      if (ss_FileItem != null)
      {
        //-LEO
        DVLeo.SendLeoMenuItemAccess(new DVLeoItemAccessParam()
        {
          Time = DateTime.Now,
          User = DWState.DVUser.User,
          IP = DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(Context.Request),
          CnxID = DWState.LeoCnxID,
          MenuID = MenuID,
          MenuItemID = MenuItemID,
          MenuItemPath = ss_FileItem.ItemPath,
          MenuItemName = ss_FileItem.DisplayName,
          MenuItemType = "WFVFolder",
          Url = Context.Request.Url.OriginalString
        }
        );
        //LEO-
      }
      // Store items we'll display in grid for reuse when currency and sort parameters are changed
      DWState.GridItems = DWMenuItems.GetMenuFileItems(Context, ss_Menu, ss_MenuSharedFolderItem, ss_FileItem);

      // Bind grid
      gridMenuItems.PageSize = Global.GridPageSize;
      // The page size is set before binding so the first page uses the configured size.
      gridMenuItems.DataBind();
    }

    protected System.Collections.Generic.List<DVMenuItem> MenuItemPath
    {
      get
      {
        string ss_MenuID         = MenuID;
        // Int64.Parse throws when the menu item id is missing or not numeric; the other path
        // properties share this.
        long   ss_MenuItemLongID = Int64.Parse(MenuItemID);

        return DWState.DVUser.GetMenu(ss_MenuID).GetMenuItemPath(ss_MenuItemLongID, FileItemID);
      }
    }

    protected DVMenuSharedFolderItem MenuSharedFolderItem
    {
      get
      {
        string ss_MenuID         = MenuID;
        long   ss_MenuItemLongID = Int64.Parse(MenuItemID);

        // Any item that is not a shared folder item yields null.
        DVMenuItem t = DWState.DVUser.GetMenu(ss_MenuID).GetMenuItem(ss_MenuItemLongID, FileItemID);
        if (t is DVMenuSharedFolderItem)
          return (DVMenuSharedFolderItem)t;

        return null;
      }
    }

    protected DVMenuFolderItem MenuItemFolder
    {
      get
      {
        string ss_MenuID         = MenuID;
        long   ss_MenuItemLongID = Int64.Parse(MenuItemID);

        // A direct cast, so an item of another type throws InvalidCastException.
        return (DVMenuFolderItem)DWState.DVUser.GetMenu(ss_MenuID).GetMenuItem(ss_MenuItemLongID, FileItemID);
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
    protected string WFVItemType
    {
      get { return DVQS.GetItemType(Request.QueryString); }
    }
    protected string WFVItemName
    {
      get { return DVQS.GetItemName(Request.QueryString); }
    }
    protected string FileItemID    // relative path in share
    {
      get { return DVQS.GetRelativePath(Request.QueryString); }
    }
    protected string FileItemType  // "File" or ""
    {
      get { return DVQS.GetType(Request.QueryString); }
    }

    /// <summary>
    /// Null until LoadGridFileItems has run for this page's view state.
    /// </summary>
    private DVFileItem FileItem
    {
      // retrieved in LoadGridFileItems()
      get { return (DVFileItem)ViewState["_DVFileItem"]; }
      set { ViewState["_DVFileItem"] = value; }
    }

    protected System.Collections.Generic.List<DVFileItem> MenuFileItemPath
    {
      get
      {
        string ss_MenuID         = MenuID;
        long   ss_MenuItemLongID = Int64.Parse(MenuItemID);

        // Folder we're in
        DVMenuItem ss_MenuFolder = DWState.DVUser.GetMenu(ss_MenuID).GetMenuItem(ss_MenuItemLongID, FileItemID);
        // Only shared folder items have a file path; for anything else null is returned and
        // Page_Load substitutes an empty path.
        if (ss_MenuFolder is DVMenuSharedFolderItem)
        {
          DVMenuSharedFolderItem ss_SharedDrive = (DVMenuSharedFolderItem)ss_MenuFolder;

          string RelativePath = FileItemID;

          // for a group shared folder, remove first folder name
          if (ss_SharedDrive.IsGroupSharedFolder)
            DVMenuSharedFolderItem.PathRemoveComponent(RelativePath, 0);  // unused, actually...

          // Breadcrumbs path to this item
          return ss_SharedDrive.GetPathMenuItems(FileItem);
        }
        return null;
      }
    }

    //--------------
    protected void SetGridViewPageSize_Click(object sender, EventArgs e)
    {
      try
      {
        int pagesize;
        // The hidden field carries a page size from the browser; it is applied only when
        // auto-resize is on and the value parses, e.g. "25" with PageSize 20 changes it to 25.
        if (Global.AutoResizeGridPageSize && int.TryParse(hidGridViewPageSize.Value, out pagesize))
        {
          if (pagesize != gridMenuItems.PageSize)
          {
            gridMenuItems.PageSize = pagesize;
          }
        }
      }
      catch (Exception)
      {
        // losing page size refresh in this case (unlikely) is not a big issue
      }
    }
  }
}
