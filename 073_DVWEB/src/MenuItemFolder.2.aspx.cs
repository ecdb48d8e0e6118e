/*
 * Shows the child items of a menu folder in a grid, with a breadcrumb of home, section, menu and
 * the item path. The item list is kept in DWState.GridItems and rebuilt by LoadGridMenuItems on a
 * first request or when the stored list no longer matches the request. That method also sends an
 * access event for the folder. Row binding applies each link's image and target, and a button
 * postback can resize the grid page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using DVBLL;
using DVWEB;


public partial class DVWEB_Menus_MenuItemFolder : System.Web.UI.Page
{
	protected void Page_PreInit(object sender, EventArgs e)
	{
		this.Page.Theme = DVWEB.DWCookie.Theme;
	}

	protected override void InitializeCulture()
	{
		DVWEB.DWWebInfo.InitializeCulture();
		base.InitializeCulture();
	}
	
	protected void Page_Load(object sender, EventArgs e)
	{
		// Every postback first goes through Global.ManageNewSession with the session and response.
		if(this.IsPostBack)
		   Global.ManageNewSession(this.Session, this.Response);

		DVWEB.DWMenuItems.MenuLinkList gridItems = DVWEB.DWState.GridItems;
		// Same reuse rule as the file page: the list is rebuilt on a first request, a missing
		// list, or a list that IsCorresponding rejects.
		if (!this.IsPostBack || gridItems == null || !gridItems.IsCorresponding(this.Context))
		{
			DVWEB.DWState.NavMenuState = DVWEB.DVNavMenuState.Browse;
			// Shared folders are re-read only on the first request.
			LoadGridMenuItems(!this.IsPostBack);
		}

		if (this.IsPostBack)
			return;
			

		string menuAlias = this.MenuID;
		string itemID = this.MenuItemID;

		DVMenu _menu = DWState.DVUser.GetMenu(menuAlias);

		var lnkTrail = new List<DVWEB.DWMenuItems.MenuLink>();
		lnkTrail.Add(DVWEB.DWState.GetHomeRootLink(""));
		lnkTrail.Add(DVWEB.DWState.GetCurrentNavMenuSectionLink(""));
		lnkTrail.Add(DVWEB.DWMenuItems.GetMenuLink(_menu, ""));
		
		// Union merges crumbs that have equal Text, URL and Target.
		var items = lnkTrail.Select(lnk => new
		{
			Text = lnk.Text,
			URL = lnk.URL,
			Target =(lnk.target)
		})
		.Union(this.MenuItemPath.Select(itm =>
			new
			{
				itm = itm,
				lnk = DVWEB.DWMenuItems.GetMenuItemLink(_menu, itm, "")
			}
		).Select(a => new
		{
			Text = a.lnk.Text,
			URL = a.lnk.URL,
			Target =(a.lnk.target)
		}));

		ctrlNavBar.DataSource = items;
		ctrlNavBar.DataBind();

		// The page title is the text of the last crumb, which is the deepest item.
		this.Page.Title = DVWEB.DWDisplay.BuildPageTitle(items.Last().Text);
	}

	/// <summary>
	/// Unlike the file page, no relative path is passed, so the item resolves at folder level. The
	/// access event uses the folder's Text as its name.
	/// </summary>
	protected void LoadGridMenuItems(bool bReloadSharedFolders)
	{
		DVBLL.DVUser _user = DVWEB.DWState.DVUser;
		DVBLL.DVMenu _menu = null;
		DVBLL.DVMenuSharedFolderItem menuItemSharedFolder = null;
		DVBLL.DVMenuItem menuItemFolder = null;
		DVBLL.DVFileItem menuItemFile = null;
		DVBLL.DVFileItem menuItemParentFile = null;
		DVBLL.DVMenuItem menuItemParent = null;
		DVWEB.DWDisplay.GetMenuItem(_user, _user.DVMenus, this.MenuID, this.MenuItemID,
			null, "", null, null,
			bReloadSharedFolders, ref _menu, ref menuItemSharedFolder, ref menuItemFolder, ref menuItemFile, ref menuItemParentFile, ref menuItemParent);

		if (menuItemFolder != null)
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
			    MenuItemPath = menuItemFolder.ItemPath,
			    MenuItemName = menuItemFolder.Text,

			    MenuItemType = "Folder",
			    Url = this.Context.Request.Url.OriginalString
            };
            DVBLL.DVLeo.SendLeoMenuItemAccess(param);
            // LEO 
		}

		// The resolved item is cast to DVMenuFolderItem, so the page expects the item id to name a
		// folder.
		var items = DVWEB.DWMenuItems.GetMenuItems(this.Context, _menu, (DVBLL.DVMenuFolderItem)menuItemFolder);
		DVWEB.DWState.GridItems = items;
		// The configured page size is applied before binding, so each reload resets any size
		// chosen by SetGridViewPageSize_Click.
		gridMenuItems.PageSize = DVWEB.Global.GridPageSize;
		gridMenuItems.DataBind();
	}

   protected List<DVBLL.DVMenuItem> MenuItemPath
   {
	  get
	  {
		 string menuId = this.MenuID;
		 string _miid = this.MenuItemID;
		 long itemId = Int64.Parse(_miid);
		 DVBLL.DVMenu _menu = DVWEB.DWState.DVUser.GetMenu(menuId);
		 // Int64.Parse throws on a non-numeric item id.
		 return _menu.GetMenuItemPath(itemId);
	  }
   }

   protected DVMenuFolderItem MenuItemFolder
   {
	   get
	   {
		   string menuId = this.MenuID;
		   string _miid = this.MenuItemID;
		   long itemId = Int64.Parse(_miid);
		   DVBLL.DVMenu _menu = DVWEB.DWState.DVUser.GetMenu(menuId);
		   return (DVMenuFolderItem)_menu.GetMenuItem(itemId);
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

	/// <summary>
	/// ImageUrl is used verbatim as the CSS background-image value. The target is set only when
	/// non-empty, and the cast assumes MenuItemLink is a HyperLink.
	/// </summary>
	protected void gridMenuItems_RowDataBound(object sender, GridViewRowEventArgs e)
	{
		if (e.Row.RowType == DataControlRowType.DataRow)
		{
			WebControl hlFolderLink = (WebControl)e.Row.FindControl("MenuItemLink");
			if (hlFolderLink != null)
			{
				var mi = (DVWEB.DWMenuItems.MenuLink)e.Row.DataItem;
				if (!string.IsNullOrEmpty(mi.ImageUrl))
				{
					hlFolderLink.Style.Add("background-image", mi.ImageUrl);
				}

				if (!String.IsNullOrEmpty(mi.target))
				{
					((HyperLink)hlFolderLink).Target = mi.target;
				}
			}
		}
	}
   
	/// <summary>
	/// The grid is resized only when auto-resize is on, the hidden value parses as an int, and it
	/// differs from the current size. Any exception is ignored.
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
