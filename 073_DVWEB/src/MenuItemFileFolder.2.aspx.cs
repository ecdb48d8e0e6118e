/*
 * Shows the files of a shared-folder menu item in a grid, builds the breadcrumb trail for the nav
 * bar, and handles delete, rename, create-folder and upload-refresh requests posted from the grid.
 * The file list is kept in DWState.GridItems: LoadGridFileItems fills it and rebinds the grid, and
 * Page_Load rebuilds it on a first request or when the stored list no longer matches the request.
 * Each lookup comes from the query string (menu alias, item id, relative path, date folder, nav
 * mode), and the path properties resolve the menu again on every access. Row commands act through
 * FileManager, then reload the list with shared folders refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Collections.Specialized;
using DVWEB;
using DVBLL;
using ZalviRo.Web.UI.Controls;
using Newtonsoft.Json;
using System.Text;


public partial class DVWEB_Menus_MenuItemFileFolder : System.Web.UI.Page
{
	/// <summary>
	/// ASP.NET only accepts a Page.Theme assignment during PreInit, so the cookie theme has to be
	/// applied here.
	/// </summary>
	protected void Page_PreInit(object sender, EventArgs e)
	{
		this.Page.Theme = DWCookie.Theme;
	}

	protected override void InitializeCulture()
	{
		// The application culture is set before the base call so that the base call's culture
		// handling builds on it.
		DWWebInfo.InitializeCulture();
		base.InitializeCulture();
	}
	
	protected void Page_Load(object sender, EventArgs e)
	{
		DWMenuItems.MenuLinkList gridItems = DWState.GridItems;
		// The stored list is reused only on a postback whose list still matches this context
		// (IsCorresponding); otherwise it is rebuilt.
		if (!this.IsPostBack || gridItems == null || !gridItems.IsCorresponding(this.Context))
		{
			DWState.NavMenuState = DVNavMenuState.Browse;
			// Shared folders are re-read only on the first request; a postback with a stale list
			// is reloaded without that refresh.
			LoadGridFileItems(!this.IsPostBack);
		}

		// A client postback targeting the grid with the argument "fileupload|a.txt|b.txt" calls
		// LoadUploadedFiles with a.txt and b.txt; a bare "fileupload" has length 1 and is ignored.
		if (Request.Form[System.Web.UI.Page.postEventSourceID] == gridMenuItems.ClientID)
		{
			var argumentParts = Request[System.Web.UI.Page.postEventArgumentID].Split('|');
			if (argumentParts.Length > 1 && argumentParts[0] == "fileupload")
			{
				this.LoadUploadedFiles(argumentParts.Skip(1).ToArray());
			}
		}

		// Breadcrumbs, the startup script and the page title are built only on the first request.
		if (this.IsPostBack)
			return;
			
		

		string menuAlias = this.MenuID;
		string itemID = this.MenuItemID;

		DVMenu _menu = DWState.DVUser.GetMenu(menuAlias);
		DVMenuItem _menuItem = this.MenuItem;

		var lnkTrail = new List<DWMenuItems.MenuLink>();
		// In calendar mode (nav=2) the trail holds just one link: the menu item when there is no
		// relative path, else the last file item. Normal mode starts with home, section and menu
		// links.
		if (!this.CalendarToolbar)
		{
			lnkTrail.Add(DWState.GetHomeRootLink(""));
			lnkTrail.Add(DWState.GetCurrentNavMenuSectionLink(""));
			lnkTrail.Add(DWMenuItems.GetMenuLink(_menu, ""));
		}
		else if (this.RelativePath == string.Empty)
		{
			DVMenuItem itm = this.MenuItemPath.Last();
			lnkTrail.Add(DWMenuItems.GetMenuItemLink(_menu, itm, "", this.Request));
		}
		else
		{
			var itemFile = this.MenuFileItemPath.Last();
			lnkTrail.Add(DWMenuItems.GetMenuFileItemLink(_menu, _menuItem, itemFile, "", this.Request));
		}
		var items = lnkTrail.Select(lnk => new { Text = lnk.Text, URL = lnk.URL, Target =(lnk.target)});

		if (!this.CalendarToolbar)
		{
			// Union drops entries whose Text, URL and Target are all equal, because anonymous
			// types compare by property values.
			items = items
			.Union(this.MenuItemPath.Select(itm => new
			{
				itm = itm,
				lnk = DWMenuItems.GetMenuItemLink(_menu, itm, "")
			}).Select(a => new
			{
				Text = a.lnk.Text,
				URL = a.lnk.URL,
				Target =(a.lnk.target)
			}))
			.Union(this.MenuFileItemPath.Select(fileItem =>
				new
				{
					fileItem = fileItem,
					lnk = DWMenuItems.GetMenuFileItemLink(_menu, _menuItem, fileItem, "")
				}
			).Select(a => new
			{
				Text = a.lnk.Text,
				URL = a.lnk.URL,
				Target =(a.lnk.target)
			}));
		}

		// An 8-character folder name is read as yyyyMMdd and shown as a short date. A 6-character
		// name is read as yyyyMM and shown as month, current date separator, year. Any other
		// length is shown unchanged. The resulting crumb points to the current URL.
		if (this.DateFolder != null)
		{
			string s = this.DateFolder;
			switch (this.DateFolder.Length)
			{
				case 8:
					DateTime d = DateTime.ParseExact(DateFolder, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
					s = d.ToShortDateString();
					break;
				case 6:
					s = DateTime.ParseExact(this.DateFolder, "yyyyMM", System.Globalization.CultureInfo.InvariantCulture).ToString("MM" + System.Globalization.DateTimeFormatInfo.CurrentInfo.DateSeparator + "yyyy");
					break;
			}
			items = items.Concat(new[] { new { Text = s, URL = this.Context.Request.Url.ToString(), Target ="viewContent" } });
		}
       
		ctrlNavBar.DataSource = items;
		ctrlNavBar.DataBind();
        // The calendar view hides the current-user control and the favorite button.
        if (CalendarToolbar)
        {
            ctrlNavBar.ShowCurrentUserCtrl = false;
            ctrlNavBar.ShowFavoriteButton = false;
        }

		((ScriptManager)Master.FindControl("ScriptManager1")).EnablePageMethods = true;

		// The key registers the script once per page. The script defines client globals: the
		// allowed drag-drop extensions as a JSON array split from the pipe-separated setting, and
		// localized message texts.
		if (!this.Page.ClientScript.IsStartupScriptRegistered("ZalviRoMenuItemFileFolder"))
		{
			var default_js = new StringBuilder();
			default_js.Append("<script type=\"text/javascript\">\n");
			default_js.Append("var _dragDropFExts = ");
			var fexts = JsonConvert.SerializeObject(DVWEB.Global.AllowDragDropFileExtensions.Split('|'));
			default_js.Append(fexts);
			default_js.Append(";\nvar _uploadNotAllowed = \"" + Resources.Resources.UploadNotAllowed + "\";\n");
			default_js.Append(";\nvar _titleError = \"" + Resources.Resources.Error + "\";\n");
			default_js.Append(";\nvar _resReplaceFile = \"" + Resources.Menus.ReplaceExistingFile + "\";\n");
			default_js.Append(";\nvar _labOK = \"" + Resources.Resources.OK + "\";\n");
			default_js.Append("</script>");

			this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "ZalviRoMenuItemFileFolder", default_js.ToString());
		}

		// The title uses the last crumb, which is the date-folder crumb when one was added.
		this.Page.Title = DWDisplay.BuildPageTitle(items.Last().Text);
		gridMenuItems.PageSize = DVWEB.Global.GridPageSize;
	}

	/// <summary>
	/// DWDisplay.GetMenuItem fills the menu, shared folder and file references through ref
	/// parameters. An access event is sent when a file item was found. Then either the date-folder
	/// listing or the plain listing of the parent file is stored in DWState.GridItems and bound.
	/// </summary>
	protected void LoadGridFileItems(bool bReloadSharedFolders)
	{
		DVUser _user = DWState.DVUser;
		DVMenu _menu = null;
		DVMenuSharedFolderItem menuItemSharedFolder = null;
		DVMenuItem menuItemRoot = null;
		DVFileItem menuItemFile = null;
		DVFileItem menuItemParentFile = null;
		DVMenuItem menuItemParent = null;

		DWDisplay.GetMenuItem(_user, _user.DVMenus, this.MenuID, this.MenuItemID, this.RelativePath, "", null, null,
			bReloadSharedFolders, ref _menu, ref menuItemSharedFolder, ref menuItemRoot, ref menuItemFile, ref menuItemParentFile, ref menuItemParent);

		// The access event is sent only when a file item resolved.
		if (menuItemFile != null)
		{
			// LEO 
			DVLeoItemAccessParam param = new DVLeoItemAccessParam
			{
				Time = DateTime.Now,
				User = DWState.DVUser.User,
				IP = DVBLL.DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(this.Context.Request),
				CnxID = DWState.LeoCnxID,

				MenuID = this.MenuID,
				MenuItemID = this.MenuItemID,
				MenuItemPath = menuItemFile.ItemPath,
				MenuItemName = menuItemFile.DisplayName,

				MenuItemType = "FileFolder",
				Url = this.Context.Request.Url.OriginalString
			};
			DVLeo.SendLeoMenuItemAccess(param);
			// LEO 
		}

		DWMenuItems.MenuLinkList items;
		if (this.DateFolder != null)
		{
		   items = DWMenuItems.GetDateFolderMenuFileItems(this.Context, this.DateFolder, _menu, menuItemSharedFolder, menuItemParentFile);
		}
		else
		{
		   items = DWMenuItems.GetMenuFileItems(this.Context, _menu, menuItemSharedFolder, menuItemParentFile);
		}

		// The list is stored before DataBind, and Page_Load checks this stored list on later
		// postbacks.
		DWState.GridItems = items;
		gridMenuItems.DataBind();
	}

	/// <summary>
	/// Refreshes only the named uploaded files without rebuilding the whole list. Existing entries
	/// with those names are removed, the folder is listed again, and the matching entries are
	/// appended at the end.
	/// </summary>
	protected void LoadUploadedFiles(string[] filenames)
	{
		DVUser _user = DWState.DVUser;
		DVMenu _menu = null;
		DVMenuSharedFolderItem menuItemSharedFolder = null;
		DVMenuItem menuItemRoot = null;
		DVFileItem menuItemFile = null;
		DVFileItem menuItemParentFile = null;
		DVMenuItem menuItemParent = null;
		DWDisplay.GetMenuItem(_user, _user.DVMenus, this.MenuID, this.MenuItemID, this.RelativePath, "", null, null,
			false, ref _menu, ref menuItemSharedFolder, ref menuItemRoot, ref menuItemFile, ref menuItemParentFile, ref menuItemParent);

		// The exact type check excludes subclasses of FileLink. Array.IndexOf compares names
		// case-sensitively, so a replaced file is removed here and re-added below.
		DWState.GridItems.RemoveAll(x => x.GetType() == typeof(DWMenuItems.FileLink) && Array.IndexOf(filenames, ((DWMenuItems.FileLink)x).FileName) > -1);

		var items = DWMenuItems.GetMenuFileItems(this.Context, _menu, menuItemSharedFolder, menuItemParentFile);

		// Only entries whose name is among the uploaded names are taken from the fresh listing.
		var newItems = items.Where(x => x.GetType() == typeof(DWMenuItems.FileLink) && Array.IndexOf(filenames, ((DWMenuItems.FileLink)x).FileName) > -1).ToList();
		foreach (var item in newItems)
			DWState.GridItems.Add(item);
            
		gridMenuItems.DataBind();

		// Paging moves to the last page, where the appended files now are.
		gridMenuItems.PageIndex = gridMenuItems.PageCount - 1;
	}
	
	/// <summary>
	/// Turns a string into a class-name token: null gives "_null_", and "a/b.txt" gives
	/// "a_sl_b_d_txt".
	/// </summary>
	private string String2HTMLclassname(string s)
	{
		if(s == null)
			return "_null_";

		return s
			.Replace(".", "_d_")
			.Replace("/", "_sl_");
	}

	/// <summary>
	/// The breadcrumb file path inside a shared folder, or null for any other item type.
	/// Int64.Parse throws on a non-numeric item id. For a group shared folder the first path
	/// component is dropped before lookup, which mirrors the alias that CreateRelativePath
	/// prepends.
	/// </summary>
	protected List<DVFileItem> MenuFileItemPath
	{
		get
		{
			string menuId = this.MenuID;
			string _miid = this.MenuItemID;
			long itemId = Int64.Parse(_miid);
			DVMenu _menu = DWState.DVUser.GetMenu(menuId);
			DVMenuItem menuItem = _menu.GetMenuItem(itemId, this.RelativePath);
			if (menuItem is DVMenuSharedFolderItem)
			{
				var menuItemFolder = (DVMenuSharedFolderItem)menuItem;
				string relpath = this.RelativePath;
				if(menuItemFolder.IsGroupSharedFolder)
				   relpath = DVMenuSharedFolderItem.PathRemoveComponent(this.RelativePath, 0);
				return menuItemFolder.GetMenuItemPath(relpath, DWState.DVUser);
			}
			return null;
		}
	}

	/// <summary>
	/// Returns the resolved item only when it is a shared folder, and null otherwise.
	/// </summary>
	protected DVMenuItem MenuItem
	{
		get
		{
			string menuId = this.MenuID;
			string _miid = this.MenuItemID;
			long itemId = Int64.Parse(_miid);
			DVMenu _menu = DWState.DVUser.GetMenu(menuId);
			DVMenuItem menuItem = _menu.GetMenuItem(itemId, this.RelativePath);
			if (menuItem is DVMenuSharedFolderItem)
				return menuItem;
			return null;
		}
	}

	/// <summary>
	/// Resolves the current file item within a shared folder, with the same group-folder path
	/// trimming as MenuFileItemPath.
	/// </summary>
	protected DVFileItem MenuFileItem
	{
		get
		{
			string menuId = this.MenuID;
			string _miid = this.MenuItemID;
			long itemId = Int64.Parse(_miid);
			DVMenu _menu = DWState.DVUser.GetMenu(menuId);
			DVMenuItem menuItem = _menu.GetMenuItem(itemId, this.RelativePath);
			if (menuItem is DVMenuSharedFolderItem)
			{
				var menuItemFolder = (DVMenuSharedFolderItem)menuItem;
				string relpath = this.RelativePath;
				if(menuItemFolder.IsGroupSharedFolder)
				   relpath = DVMenuSharedFolderItem.PathRemoveComponent(this.RelativePath, 0);
				return menuItemFolder.GetMenuItem(relpath, DWState.DVUser, true);
			}
			return null;
		}
	}

   /// <summary>
   /// The menu item chain from the menu to the item at the relative path.
   /// </summary>
   protected List<DVMenuItem> MenuItemPath
   {
	  get
	  {
		 string menuId = this.MenuID;
		 string _miid = this.MenuItemID;
		 long itemId = Int64.Parse(_miid);
		 DVMenu _menu = DWState.DVUser.GetMenu(menuId);
		 return _menu.GetMenuItemPath(itemId, this.RelativePath);
	  }
   }
   
	protected string MenuID
	{
		get
		{
			return DVQS.GetMenuAlias(this.Request.QueryString);
		}
	}

	protected string MenuItemID
	{
		get
		{
			return DVQS.GetMenuItemId(this.Request.QueryString);
		}
	}

	protected string RelativePath
	{
		get
		{
			return DVQS.GetRelativePath(this.Request.QueryString);
		}
	}

	protected string DateFolder
	{
		get 
		{
			return DVQS.GetDateFolder(this.Request.QueryString); 
		}
	}

	/// <summary>
	/// True only when the nav parameter is exactly "2".
	/// </summary>
	protected bool CalendarToolbar
	{
		get
		{
			return DVQS.GetNav(this.Request.QueryString) == "2";
		}
	}

	/// <summary>
	/// Builds the query-string relative path for a new name under the current folder. With RelPath
	/// "docs" and name "new" this gives "docs/new", and a group shared folder with alias "team"
	/// gives "team/docs/new".
	/// </summary>
	protected string CreateRelativePath(string name)
	{
		string relname = this.MenuFileItem.RelPath + "/" + name;
		var menuItemFolder = (DVMenuSharedFolderItem)this.MenuItem;
		if (menuItemFolder.IsGroupSharedFolder)
		{
			relname = menuItemFolder.Alias + "/" + relname;
		}
		return relname;
	}

	/// <summary>
	/// Creating folders requires subfolders to be displayed, empty directories not masked, and
	/// write access.
	/// </summary>
	protected bool CanCreateFolder()
	{
		var menuItemFolder = (DVMenuSharedFolderItem)this.MenuItem;
		return menuItemFolder.DisplaySubfolders && !menuItemFolder.MaskEmptyDirs && menuItemFolder.CanWrite;
	}

	/// <summary>
	/// Each command carries the item's URL in its argument. The text from the query-string "?"
	/// onward identifies the item to FileManager. An argument without "?" throws in Substring, and
	/// the catch shows that error in labError.
	/// </summary>
	protected void gridMenuItems_RowCommand(object sender, GridViewCommandEventArgs e)
	{
		try
		{
			switch (e.CommandName)
			{
				// Paging returns early, so it skips the error reset and the reload.
				case "Page":
					return;

				case "DeleteItem":
					{
						var qs = (string)e.CommandArgument;
						var path = qs.Substring(qs.IndexOf("?"));
						DVWEB.FileManager.Delete(path, null);
					}
					break;

				case "RenameItem":
					{
						var qs = (string)e.CommandArgument;
						var path = qs.Substring(qs.IndexOf("?"));
						var name = this.hidUserInput.Value;

						// For a rename, only the relative path in the parsed query changes; the
						// item then moves from its old query to the new one.
						var qry = HttpUtility.ParseQueryString(path);
						DVQS.SetRelativePath(qry, this.CreateRelativePath(name));
						DVWEB.FileManager.Move(path, DVQS.BuildQS(qry));
					}
					break;

				case "CreateFolder":
					{
						var name = this.hidUserInput.Value;

						// The query string is copied because Request.QueryString is read-only.
						var qry = new NameValueCollection(this.Request.QueryString);
						DVQS.SetRelativePath(qry, this.CreateRelativePath(name));
						DVWEB.FileManager.CreateDirectory(DVQS.BuildQS(qry));
					}
					break;
			}

			// A successful command clears any earlier error.
			this.labError.Text = "";
		}
		catch (Exception ex)
		{
			// The message is HTML-encoded before it goes into the label.
			this.labError.Text = HttpUtility.HtmlEncode(ex.Message);
		}

		// The list is reloaded with shared folders refreshed, even after a failed command.
		this.LoadGridFileItems(true);
	}

	/// <summary>
	/// Footer cells are merged from column 0. The create-folder button is shown only when
	/// CanCreateFolder allows it, and its zalviro-dialogresult attribute names hidUserInput, whose
	/// Value RowCommand reads as the new name.
	/// </summary>
	protected void gridMenuItems_RowCreated(object sender, GridViewRowEventArgs e)
	{
		System.Web.UI.WebControls.GridView grid = sender as System.Web.UI.WebControls.GridView;
		// merge the footer cells for caption
		if (e.Row.RowType == DataControlRowType.Footer)
		{
			ZalviRo.Web.UI.Controls.GridView.MergeRowCells(grid, e.Row, 0);

			WebControl wc = e.Row.FindControl("butCreateFolder") as WebControl;
			if (wc != null)
			{
				wc.Visible = CanCreateFolder();
				wc.Attributes["zalviro-dialogresult"] = hidUserInput.ClientID;
			}
		}
	}
   
	/// <summary>
	/// The page size changes only when auto-resize is enabled, the hidden value parses as an int,
	/// and it differs from the current size. Exceptions are swallowed, so the size stays as it was.
	/// </summary>
	protected void SetGridViewPageSize_Click(object sender, EventArgs e)
	{
		try
		{
			int pageSize;
			if (DVWEB.Global.AutoResizeGridPageSize
				&& int.TryParse(this.hidGridViewPageSize.Value, out pageSize)
				&& pageSize != this.gridMenuItems.PageSize)
			{
				this.gridMenuItems.PageSize = pageSize;
			}
		}
		catch (Exception)
		{
		}
	}
}
