/*
 * Shows the files of a shared menu folder in a paged grid. It also handles uploads, deletes,
 * renames and folder creation in that folder. The listing is kept in DWState.GridItems and is
 * rebuilt on the first request, whenever the stored list does not match the current request, and
 * after every grid command. Menu, item, path and date folder all come from the query string
 * through the properties below. Breadcrumbs, the page title and client script variables are set
 * only on the first request.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Specialized;
using System.Text;

using DVBLL;
using DVBLL_Global = DVBLL.DVBLL_Global;
using ZalviRo.Web.UI.Controls;

using DVWEB;
using Newtonsoft.Json;

public partial class DVWEB_Menus_MenuShareFolder : System.Web.UI.Page
{
	
	#region Page_PreInit
	protected void Page_PreInit(object sender, EventArgs e)
	{
		Page.Theme = DWCookie.Theme;
	}
	#endregion

	#region InitializeCulture
	protected override void InitializeCulture()
	{
		DWWebInfo.InitializeCulture();
		base.InitializeCulture();
	}
	#endregion		

	#region Page_Load
	protected void Page_Load(object sender, EventArgs e)
	{
		DWMenuItems.MenuLinkList grid_Items = DWState.GridItems;
		// The stored list is reused only on a postback whose list still corresponds to this
		// request. Shared folders are reloaded only on the first request.
		if (!IsPostBack || grid_Items == null || !grid_Items.IsCorresponding(Context))
		{
			DWState.NavMenuState = DVNavMenuState.Browse;
			LoadGridFileItems(!IsPostBack);
		}

		string formDestinationControlClientID = this.Request.Form[postEventSourceID],
			formDestinationControlParameter = this.Request[postEventArgumentID];
		if (formDestinationControlClientID == gridMenuItems.ClientID) {
			// An upload postback argument looks like "fileupload|a.txt|b.txt". Everything after
			// the first segment is a list of uploaded file names.
			string[] destinationControlParameters = formDestinationControlParameter.Split('|');
			if (destinationControlParameters.Length > 1) {
				string postBackSourceId = destinationControlParameters[0];
				if (postBackSourceId == "fileupload") {
					string[] uploadedFilenames = destinationControlParameters.Skip(1).ToArray();
					LoadUploadedFiles(uploadedFilenames);
				}
			}
		}

		// Everything below only sets up display state and runs only on the first request.
		if (IsPostBack) {
			return;
		}
		string menuID = MenuID;
		string menuItemID = MenuItemID;
		DVMenu dvMenu = DWState.DVUser.GetMenu(menuID);
		DVMenuItem dvMenuItem = MenuItem;
		List<DWMenuItems.MenuLink> menulinks = new List<DWMenuItems.MenuLink>
		{
			DWState.GetHomeRootLink(string.Empty),
			DWState.GetCurrentNavMenuSectionLink(string.Empty),
			DWMenuItems.GetMenuLink(dvMenu, string.Empty)
		};
		// Union drops breadcrumb entries whose Text, URL and target are all equal, because
		// anonymous types compare by value.
		var ctrlLinks = menulinks.Select(lnk => new { Text = lnk.Text, URL = lnk.URL, target = lnk.target }).
							Union(
								MenuItemPath.Select( itm => new { menuitem = itm, link = DWMenuItems.GetMenuItemLink(dvMenu, itm, string.Empty) }).
								Select(a => new { Text = a.link.Text, URL = a.link.URL, target = a.link.target })
							);

		// add Date folder
		string datefoldername;
		if (DateFolder != null) {
			datefoldername = DateFolder;
			// An 8-character folder such as "20240315" shows as a culture short date. A
			// 6-character one such as "202403" shows as "03/2024" with the current date separator.
			// Other lengths show the raw name. ParseExact throws when a folder of those lengths is
			// not a valid date.
			switch (DateFolder.Length) {
			case 8:     // YYYYMMdd
				DateTime date = DateTime.ParseExact(DateFolder, "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);
				datefoldername = date.ToShortDateString();
				break;
			case 6:    // YYYYMM
				datefoldername = DateTime.ParseExact(DateFolder, "yyyyMM", System.Globalization.CultureInfo.InvariantCulture).
									ToString("MM" + System.Globalization.DateTimeFormatInfo.CurrentInfo.DateSeparator + "yyyy");
				break;
			}
			// Concat compiles only because this anonymous object has the same property names,
			// types and order (Text, URL, target) as the earlier ones.
			ctrlLinks = ctrlLinks.Concat(new [] {
				new {
					Text = datefoldername,
					URL = this.Context.Request.Url.ToString(),
					target = "viewContent",
				},
			});
		}

		ctrlNavBar.DataSource = ctrlLinks;
		ctrlNavBar.DataBind();

		System.Web.UI.ScriptManager scriptMgr = (ScriptManager)this.Master.FindControl("ScriptManager1");
		// Enables page methods so that client script can call server methods on this page.
		scriptMgr.EnablePageMethods = true;

		if (!Page.ClientScript.IsStartupScriptRegistered("ZalviRoMenuSharedFolder")) {
			var script = new StringBuilder();
			script.Append("<script type=\"text/javascript\">\n");
			script.Append("var _dragDropFExts = ");
			// The pipe-separated extension setting becomes a JSON array, e.g. "jpg|png" becomes
			// ["jpg","png"].
			string extensions = JsonConvert.SerializeObject(DVWEB.Global.AllowDragDropFileExtensions.Split('|'));
			script.Append(extensions);
			script.Append(";\nvar _uploadNotAllowed = \"" + Resources.Resources.UploadNotAllowed + "\";\n");
			script.Append(";\nvar _titleError = \"" + Resources.Resources.Error + "\";\n");
			script.Append(";\nvar _resReplaceFile = \"" + Resources.Menus.ReplaceExistingFile + "\";\n");
			script.Append(";\nvar _labOK = \"" + Resources.Resources.OK + "\";\n");
			script.Append("</script>");

			Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "ZalviRoMenuSharedFolder", script.ToString());
		}

		// The title uses the last breadcrumb: the date folder if there is one, otherwise the
		// deepest menu item.
		Page.Title = DWDisplay.BuildPageTitle(ctrlLinks.Last().Text);

		this.gridMenuItems.PageSize = DVWEB.Global.GridPageSize;
	}
	#endregion

	#region LoadGridFileItems
	/// <summary>
	/// Resolves the menu and parent shared folder through DWDisplay.GetMenuItem's ref outputs. It
	/// reports the folder access when a shared folder is found, then stores a fresh listing in
	/// DWState.GridItems before binding the grid. The listing is the date-folder one when
	/// DateFolder is set, otherwise the plain folder contents.
	/// </summary>
	protected void LoadGridFileItems(bool bReloadSharedFolders)
	{
		DVUser user = DWState.DVUser;
		DVMenu dvMenu = null;
		DVMenuSharedFolderItem dvParentMFolderItem = null;
		DVMenuItem dvSelMenuItem = null;
		DVFileItem dvParentFItem = null;
		DVFileItem dvSelFItem = null;
		DVMenuItem dvSelAdditionalInfoMenuItem = null;

		DWDisplay.GetMenuItem(user, user.DVMenus, MenuID, MenuItemID, RelativePath, "", null, null, bReloadSharedFolders,
					ref  dvMenu, ref  dvParentMFolderItem, ref  dvSelMenuItem, ref  dvParentFItem, ref  dvSelFItem, ref dvSelAdditionalInfoMenuItem);
		if(dvParentMFolderItem != null) {
			DVLeoItemAccessParam param = new DVLeoItemAccessParam {
				Time = DateTime.Now,
				User = DWState.DVUser.User,
				IP = DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(Context.Request),
				CnxID = DWState.LeoCnxID,
				MenuID = MenuID,
				MenuItemID = MenuItemID,
				MenuItemPath = dvParentMFolderItem.ItemPath,
				MenuItemName = dvParentMFolderItem.Text,
				MenuItemType = "SharedFolder",
				Url = Context.Request.Url.OriginalString
			};
			DVLeo.SendLeoMenuItemAccess(param);
		}
		DWMenuItems.MenuLinkList grid_FileItems;
		if (DateFolder != null) {
			grid_FileItems = DWMenuItems.GetDateFolderMenuFileItems(Context, DateFolder, dvMenu, dvParentMFolderItem, dvParentFItem);
		} else {
			grid_FileItems = DWMenuItems.GetMenuFileItems(Context, dvMenu, dvParentMFolderItem);
		}
		DWState.GridItems = grid_FileItems;
		this.gridMenuItems.DataBind();
	}
	#endregion

	#region LoadUploadedFiles
	/// <summary>
	/// Merges uploaded files into the stored listing without rebuilding it. Entries with the same
	/// file name are removed first, so replaced files do not appear twice. The matching entries
	/// from a fresh listing are then appended to the end. Only entries whose exact type is FileLink
	/// are matched.
	/// </summary>
	protected void LoadUploadedFiles(string[] filenames)
	{
		DVUser user = DWState.DVUser;
		DVMenu dvMenu = null;
		DVMenuSharedFolderItem dvParentMFolderItem = null;
		DVMenuItem dvSelMenuItem = null;
		DVFileItem dvParentFItem = null;
		DVFileItem dvSelFItem = null;
		DVMenuItem dvSelAdditionalInfoMenuItem = null;
		DWDisplay.GetMenuItem(user, user.DVMenus, MenuID, MenuItemID, RelativePath, "", null, null, false,
					ref  dvMenu, ref  dvParentMFolderItem, ref  dvSelMenuItem, ref  dvParentFItem, ref  dvSelFItem, ref dvSelAdditionalInfoMenuItem);

		// Remove existing
		DWState.GridItems.RemoveAll(x => x.GetType() == typeof(DWMenuItems.FileLink) && Array.IndexOf(filenames, ((DWMenuItems.FileLink)x).FileName) > -1);

		DWMenuItems.MenuLinkList grid_FileItems = DWMenuItems.GetMenuFileItems(Context, dvMenu, dvParentMFolderItem);
		List<DWMenuItems.MenuLink> newFiles = grid_FileItems.Where(x => x.GetType() == typeof(DWMenuItems.FileLink) && Array.IndexOf(filenames, ((DWMenuItems.FileLink)x).FileName) > -1).ToList();
		foreach (var menuitem in newFiles) {
			DWState.GridItems.Add(menuitem);
		}
		this.gridMenuItems.DataBind();
		// Set after DataBind so PageCount includes the appended files. Jumping to the last page
		// shows them.
		this.gridMenuItems.PageIndex = this.gridMenuItems.PageCount - 1;
	}
	#endregion

	#region SharedFolder
	/// <summary>
	/// Throws if the item id is not a number, and throws on the cast when the item is of another
	/// type.
	/// </summary>
	protected DVMenuFolderItem MenuItemFolder
	{
		get {
			string sMenuId = this.MenuID;
			string sMenuItemId = this.MenuItemID;
			long dvMenuItemId = long.Parse(sMenuItemId);
			DVMenu dvMenu = DWState.DVUser.GetMenu(sMenuId);
			return (DVMenuFolderItem)dvMenu.GetMenuItem(dvMenuItemId);
		}
	}
	#endregion	

	protected string MenuID
	{
		get {
			return DVQS.GetMenuAlias(Request.QueryString);
		}
	}
	protected string MenuItemID
	{
		get {
			return DVQS.GetMenuItemId(Request.QueryString);
		}
	}
	/// <summary>
	/// Returns an empty string rather than null, so callers can pass it on directly.
	/// </summary>
	protected string RelativePath
	{
		get {
			string szRelativePath = DVQS.GetRelativePath(Request.QueryString);
			if(szRelativePath == null) {
				return string.Empty;
			}
			return szRelativePath;
		}
	}

	/// <summary>
	/// Returns the selected item only when it is a shared folder, otherwise null.
	/// CreateRelativePath and CanCreateFolder cast and use this value.
	/// </summary>
	protected DVMenuItem MenuItem
	{
		get {
			string sMenuId = this.MenuID;
			string sMenuItemId = this.MenuItemID;
			long dvMenuItemId = long.Parse(sMenuItemId);
			DVMenu dvMenu = DWState.DVUser.GetMenu(sMenuId);
			DVMenuItem dvSelMenuItem = dvMenu.GetMenuItem(dvMenuItemId, this.RelativePath);
			if (dvSelMenuItem is DVMenuSharedFolderItem) {
				return dvSelMenuItem;
			}
			return null ;
		}
	}

	protected string DateFolder
	{
		get {
			return DVQS.GetDateFolder(Request.QueryString);
		}
	}

	/// <summary>
	/// The menu's item list for this id and relative path, used as breadcrumb segments after the
	/// menu link.
	/// </summary>
	protected List<DVBLL.DVMenuItem> MenuItemPath
	{
		get {
			string sMenuId = this.MenuID;
			string sMenuItemId = this.MenuItemID;
			long dvMenuItemId = long.Parse(sMenuItemId);
			DVMenu dvMenu = DWState.DVUser.GetMenu(sMenuId);
			string szRelativePath = this.RelativePath;
			return dvMenu.GetMenuItemPath(dvMenuItemId, szRelativePath);
		}
	}

	/// <summary>
	/// Group shared folders prefix the alias, e.g. alias "team" and name "docs" give "team/docs".
	/// Other folders use the name alone.
	/// </summary>
	protected string CreateRelativePath(string name)
	{
		DVMenuSharedFolderItem dvMenuItem = (DVMenuSharedFolderItem)this.MenuItem;
		if (dvMenuItem.IsGroupSharedFolder) {
			return dvMenuItem.Alias + "/" + name;
		}
		return name;
	}

	#region CanCreateFolder
	/// <summary>
	/// Creating folders requires that subfolders are shown, that empty directories are not masked,
	/// and write access.
	/// </summary>
	protected bool CanCreateFolder()
	{
		DVBLL.DVMenuSharedFolderItem dvMenuItem = (DVBLL.DVMenuSharedFolderItem)this.MenuItem;
		return dvMenuItem.DisplaySubfolders && !dvMenuItem.MaskEmptyDirs && dvMenuItem.CanWrite;
	}
	#endregion

	#region gridMenuItems_RowCommand
	/// <summary>
	/// Paging commands return before the grid is reloaded. Every other command, whether it succeeds
	/// or fails, clears or sets the error label and reloads the listing with shared folders
	/// refreshed.
	/// </summary>
	protected void gridMenuItems_RowCommand(object sender, GridViewCommandEventArgs e)
	{
		try {
			switch (e.CommandName) {
			case "Page":
				return;
			case "DeleteItem":
				{
					string arg = (string)e.CommandArgument;
					// The command argument is a URL. Only its query part from "?" onward
					// identifies the file. An argument without "?" makes Substring throw, and the
					// message appears in labError.
					string qsselFile = arg.Substring(arg.IndexOf("?"));
					FileManager.Delete(qsselFile, null);
				}
				break;
			case "RenameItem":
				{
					string arg = (string)e.CommandArgument;
					string qsselFile = arg.Substring(arg.IndexOf("?"));
					// The new name comes from hidUserInput, which the footer button names in its
					// zalviro-dialogresult attribute.
					string newName = hidUserInput.Value;
					NameValueCollection qssourceMove = System.Web.HttpUtility.ParseQueryString(qsselFile);
					DVQS.SetRelativePath(qssourceMove, CreateRelativePath(newName));
					FileManager.Move(qsselFile, DVQS.BuildQS(qssourceMove));
				}
				break;
			case "CreateFolder":
				{
					string newName = hidUserInput.Value;
					// A copy of the current page query with its relative path replaced addresses
					// the new folder.
					NameValueCollection qsnew = new NameValueCollection(Request.QueryString);
					DVQS.SetRelativePath(qsnew, CreateRelativePath(newName));
					FileManager.CreateDirectory(DVQS.BuildQS(qsnew));
				}
				break;
			}
			labError.Text = "";
		} catch (Exception Ex) {
			labError.Text = HttpUtility.HtmlEncode(Ex.Message);
		}
		LoadGridFileItems(true);
	}
	#endregion

	#region gridMenuItems_RowCreated
	protected void gridMenuItems_RowCreated(object sender, GridViewRowEventArgs e)
	{
		System.Web.UI.WebControls.GridView parentGrid = sender as System.Web.UI.WebControls.GridView;
		if (e.Row.RowType == DataControlRowType.Footer)
		{
			ZalviRo.Web.UI.Controls.GridView.MergeRowCells(parentGrid, e.Row, 0);

			WebControl ctrlNewFolder = (e.Row.FindControl("butCreateFolder")) as WebControl;
			if (ctrlNewFolder != null) {
				ctrlNewFolder.Visible = CanCreateFolder();
				// Links the create-folder button to hidUserInput, which the CreateFolder command
				// reads as the new folder name.
				ctrlNewFolder.Attributes["zalviro-dialogresult"] = this.hidUserInput.ClientID;
			}
		}
	}
	#endregion

	#region Event Handlers
	/// <summary>
	/// Changes the page size only when auto-resizing is enabled and the hidden field parses as an
	/// integer. Any exception is ignored.
	/// </summary>
	protected void SetGridViewPageSize_Click(object sender, System.EventArgs e)
	{
		try {
			int nPageSize;
			if (global::DVWEB.Global.AutoResizeGridPageSize && Int32.TryParse(this.hidGridViewPageSize.Value, out nPageSize))
			{
				if (nPageSize != this.gridMenuItems.PageSize)
				{
					this.gridMenuItems.PageSize = nPageSize;
				}
			}
		} catch (Exception) {
		}
	}
	#endregion
}
