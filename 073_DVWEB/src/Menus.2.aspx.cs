/*
 * Lists the current user's menus in a paged grid under a home and section breadcrumb. The menu
 * list is stored in DWState.GridItems. It is rebuilt, and the page size reset to the global
 * default, on the first request or when the stored list does not correspond to this request. A
 * hidden field can change the page size on later postbacks.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

using ZalviRo.Web.UI.Controls;

using DVBLL;

using DVWEB;

public partial class DVWEB_Menus_Menus : System.Web.UI.Page
{
	protected void Page_PreInit(object sender, EventArgs e)
	{
		Page.Theme = DWCookie.Theme;
	}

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
		// Reuses the stored list only on a postback that still matches this request. A page size
		// set earlier survives only in that case.
		if (!IsPostBack || grid_Items == null || !grid_Items.IsCorresponding(Context))
		{
			DWState.NavMenuState = DVNavMenuState.Browse;
			grid_Items = DWMenuItems.GetMenus(Context, DWState.DVUser);
			DWState.GridItems = grid_Items;
			gridMenuItems.PageSize = DVWEB.Global.GridPageSize;
			gridMenuItems.DataBind();
		}

		if (IsPostBack)
			return;

		List<DWMenuItems.MenuLink> menulinks = new List<DWMenuItems.MenuLink>
		{
			DWState.GetHomeRootLink(string.Empty),
			DWState.GetCurrentNavMenuSectionLink(string.Empty)
		};
		var ctrlLinks = from lnk in menulinks
						select new {
							Text = lnk.Text,
							URL = lnk.URL,
							target = lnk.target
						};
		
		ctrlNavBar.DataSource = ctrlLinks;
		ctrlNavBar.DataBind();
		// The title comes from the last breadcrumb, the current navigation section link.
		Page.Title = DWDisplay.BuildPageTitle(ctrlLinks.Last().Text);
	}

	#endregion

	#region Menus

	protected DVMenuList Menus
	{
		get {
			DVUser user = DWState.DVUser;
			return user.DVMenus;
		}
	}

	#endregion

	#region Button actions

	protected void Refresh_Click(object sender, EventArgs e)
	{
	}

	#endregion

	#region Event Handlers

	/// <summary>
	/// Unlike the shared folder page, this applies any integer from the hidden field without
	/// checking the auto-resize setting. Exceptions are ignored.
	/// </summary>
	protected void SetMenusPageSize_Click(object sender, System.EventArgs e)
	{
		try {
			int nPageSize;
			if (Int32.TryParse(hidMenusPageSize.Value, out nPageSize)) {
				if (nPageSize != this.gridMenuItems.PageSize) {
					this.gridMenuItems.PageSize = nPageSize;
				}
			}
		} catch (Exception) {
		}
	}
	#endregion
}
