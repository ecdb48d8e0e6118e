/*
 * Renders a menu item's content page by pointing an iframe at Display.ashx with the same query
 * string, or, on devices that IsHandledDevice accepts, by redirecting the browser there with a
 * script. Before that it resolves the requested menu and file item, records the access through
 * DVLeo, and builds the nav bar breadcrumb from the menu and file paths. For shared folders shown
 * as a calendar, it also wires the nav bar's previous, next and parent buttons to neighbouring
 * dated files. The resolved file item is kept in ViewState and must be stored before any file-path
 * breadcrumb is read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using DVBLL;
using DVWEB;
using System.Web.Security;
using System.IO;
using System.Collections.Specialized;
using System.Web.Profile;
using System.Web.SessionState;
using System.Data;
using System.Data.SqlTypes;
using System.Linq.Expressions;
using Zalviro.Web.UI.Controls;
using System.Globalization;

public partial class DVWEB_Menus_Display : Page
{
	#region Properties & Members

	/// <summary>
	/// Calendar mode is on only when the nav query value is exactly "2"; it changes both the
	/// breadcrumb shape and the flag passed into the calendar navigation URLs.
	/// </summary>
	protected bool CalendarToolbar
	{
		get { return DVBLL.DVQS.GetNav(Request.QueryString) == "2"; }
	}

	protected string DateFolder
	{
		get { return DVBLL.DVQS.GetDateFolder(Request.QueryString); }
	}

	protected string MenuID
	{
		get { return DVBLL.DVQS.GetMenuAlias(Request.QueryString); }
	}

	protected string MenuItemID
	{
		get { return DVBLL.DVQS.GetMenuItemId(Request.QueryString); }
	}

	protected string MenuItemType
	{
		get { return DVBLL.DVQS.GetItemType(Request.QueryString); }
	}

	protected string MenuItemName
	{
		get { return DVBLL.DVQS.GetItemName(Request.QueryString); }
	}

	protected string FileItemID
	{
		get { return DVBLL.DVQS.GetRelativePath(Request.QueryString); }
	}

	protected string FileItemType
	{
		get { return DVBLL.DVQS.GetType(Request.QueryString); }
	}

	/// <summary>
	/// Int64.Parse throws when the menu item id is missing or not numeric. The menu and path are
	/// looked up again on every access, and the last element is used as the enclosing shared folder
	/// menu item.
	/// </summary>
	protected List<DVMenuItem> MenuItemPath
	{
		get
		{
			string strMenuID = MenuID; // menu alias
			Int64 lngMenuItemID = Int64.Parse(MenuItemID);
			return DWState.DVUser.GetMenu(strMenuID).GetMenuItemPath(lngMenuItemID, this.FileItemID);
		}
	}

	/// <summary>
	/// Backed by ViewState, so the value set on the first request can still be read on later
	/// requests of the same page.
	/// </summary>
	private DVFileItem FileItem
	{
		get { return (DVFileItem)this.ViewState[CST_DVFileItem]; }
		set { this.ViewState[CST_DVFileItem] = value; }
	}

	/// <summary>
	/// Returns an empty list unless the resolved menu item is a shared folder. Otherwise the path
	/// is computed from the ViewState FileItem, so it is only meaningful after Page_Load has stored
	/// that item. Each read repeats the whole lookup.
	/// </summary>
	protected List<DVFileItem> MenuFileItemPath
	{
		get
		{
			string strMenuID = MenuID; // menu alias
			Int64 lngMenuItemID = Int64.Parse(MenuItemID);
			DVMenu dvMenu = DWState.DVUser.GetMenu(strMenuID);
			DVMenuItem dvMenuItem = dvMenu.GetMenuItem(lngMenuItemID, this.FileItemID);
			if (dvMenuItem is DVMenuSharedFolderItem)
			{
				DVMenuSharedFolderItem dvMenuSharedFolderItem = (DVMenuSharedFolderItem)dvMenuItem;
				string menuItemId = this.FileItemID;
				if (dvMenuSharedFolderItem.IsGroupSharedFolder)
					menuItemId = DVMenuSharedFolderItem.PathRemoveComponent(menuItemId, 0).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
				return dvMenuSharedFolderItem.GetPathMenuItems(this.FileItem);
			}
			return new List<DVFileItem>();
		}
	}

	#endregion

	#region Event Handlers

	/// <summary>
	/// Culture is set up before the base call, so the date formatting in GetDateFolderMenuLink
	/// follows it.
	/// </summary>
	protected override void InitializeCulture()
	{
		DWWebInfo.InitializeCulture();

		base.InitializeCulture();
	}

	protected void Page_PreInit(object sender, EventArgs e)
	{
		// ASP.NET only accepts a Theme assignment during PreInit; setting it later throws.
		this.Page.Theme = DWCookie.Theme;
	}

	protected void Page_Load(object sender, EventArgs e)
	{
		// All work runs on the first request only; postbacks skip lookup, logging and breadcrumb
		// building.
		if (this.IsPostBack)
			return;

		// The handler gets the full incoming query string, so it sees the same menu, item and date
		// parameters as this page.
		string urlDest = "Display.ashx?" + Request.QueryString.ToString();

		// SerializeObject turns the URL into a quoted, escaped JavaScript string literal for
		// location.replace.
		if (DVWEB.Global.IsHandledDevice(Request.UserAgent))
			ScriptManager.RegisterClientScriptBlock(this, this.GetType(), "relocate", "window.location.replace(" + JsonConvert.SerializeObject(urlDest) + ");", true);
		else
		{
			DVMenu dvMenu = null;
			DVMenuSharedFolderItem sharedFolderItem = null;
			DVMenuItem dvMenuItem = null;
			DVFileItem fileItem = null;
			DVFileItem dvAdditionalFileItem = null;
			DVMenuItem dvAdditionalMenuItem = null;
			DVUser dvUser = DWState.DVUser;
			bool bForwardTranslateFileItemPath = false;
			DWDisplay.GetMenuItem(dvUser, dvUser.DVMenus, this.MenuID, this.MenuItemID, this.FileItemID, this.FileItemType, this.MenuItemType, this.MenuItemName, bForwardTranslateFileItemPath, out dvMenu, out sharedFolderItem, out dvMenuItem, out fileItem, out dvAdditionalFileItem, out dvAdditionalMenuItem);
			// Must happen before any MenuFileItemPath read below, because that getter builds the
			// path from this stored item.
			this.FileItem = dvAdditionalFileItem;
			// An access record is sent for the menu item when there is one and its type has a
			// description; otherwise for the file item, typed "GoogleDashboard" for a .xgc
			// extension in any case and "File" otherwise. Nothing is sent when both are null.
			if (dvAdditionalMenuItem != null)
			{
				string itemType = DWMenuItems.GetDescItemType(dvAdditionalMenuItem.SECHLPSXItemType, true);
				if (itemType != null)
					DVBLL.DVLeo.SendLeoMenuItemAccess(new DVBLL.DVLeoItemAccessParam() { Time = DateTime.Now, User = DWState.DVUser.User, IP = DVBLL.DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(this.Context.Request), CnxID = DWState.LeoCnxID, MenuID = this.MenuID, MenuItemID = this.MenuItemID, MenuItemPath = dvAdditionalMenuItem.ItemPath, MenuItemName = dvAdditionalMenuItem.Text, MenuItemType = itemType, Url = this.Context.Request.Url.OriginalString });
			}
			else
			{
				if (dvAdditionalFileItem != null)
					DVBLL.DVLeo.SendLeoMenuItemAccess(new DVBLL.DVLeoItemAccessParam() { Time = DateTime.Now, User = DWState.DVUser.User, IP = DVBLL.DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(this.Context.Request), CnxID = DWState.LeoCnxID, MenuID = this.MenuID, MenuItemID = this.MenuItemID, MenuItemPath = dvAdditionalFileItem.ItemPath, MenuItemName = dvAdditionalFileItem.FileName, MenuItemType = dvAdditionalFileItem.Extension.ToLower() == ".xgc" ? "GoogleDashboard" : "File", Url = this.Context.Request.Url.OriginalString });
			}

			DWState.NavMenuState = DVNavMenuState.Browse;
			DVMenu menu = DWState.DVUser.GetMenu(MenuID);
			List<DWMenuItems.MenuLink> links = new List<DWMenuItems.MenuLink>();
			// calendar mode => different first part of title and breadcrumb
			if (this.CalendarToolbar == true)
			{
				// With a single file in the path, the first crumb is the shared folder menu item
				// itself; otherwise it is the file's containing folder, the second-to-last path
				// entry.
				if (this.MenuFileItemPath.Count == 1)
				{
					DVMenuItem dvSharedFolderMenuItem = this.MenuItemPath.Last();
					links.Add(DWMenuItems.GetMenuItemLink(menu, dvSharedFolderMenuItem, string.Empty, this.Request));
				}
				else
				{
					DVFileItem sharedFolderFileItem = this.MenuFileItemPath[this.MenuFileItemPath.Count - 2];
					links.Add(DWMenuItems.GetMenuFileItemLink(menu, dvMenuItem, sharedFolderFileItem, string.Empty, this.Request));
				}
				if (this.DateFolder != null) // DateFolder should be null but....
				{
					// All path entries except the last file are handed to GetDateFolderMenuLink,
					// which links the date crumb to the deepest of them or, when there are none,
					// to the shared folder.
					List<DVFileItem> dateFolderPaths = this.MenuFileItemPath.GetRange(0, this.MenuFileItemPath.Count - 1);
					DWMenuItems.MenuLink dateFolderLink = GetDateFolderMenuLink(menu, dvMenuItem, dateFolderPaths);
					links.Add(dateFolderLink);
				}
				DVFileItem fileItemCalendar = this.MenuFileItemPath.Last();
				// The last crumb is the calendar file itself, but its URL is replaced so it points
				// back to this page.
				DWMenuItems.MenuLink linkFileItemCalendar = DWMenuItems.GetMenuFileItemLink(menu, dvMenuItem, fileItemCalendar, string.Empty, this.Request);
				linkFileItemCalendar.URL = this.Context.Request.Url.ToString(); //url of search xsl (xq-id*bpGenDateDoc)
				links.Add(linkFileItemCalendar);
				var bookmarks = links.Select(lnk => new { Text = lnk.Text, URL = lnk.URL, target = lnk.target });
				ctrlNavBar.DataSource = bookmarks;
				// Calendar mode hides the current-user control and the favourite button that the
				// normal breadcrumb keeps.
				ctrlNavBar.ShowCurrentUserCtrl = false;
				ctrlNavBar.ShowFavoriteButton = false;
			}
			else
			{
				// Top Bookmark menu functionality
				links.Add(DWState.GetHomeRootLink(string.Empty));
				// The normal breadcrumb starts with home, the current nav section and the menu,
				// then adds the menu item path.
				links.Add(DWState.GetCurrentNavMenuSectionLink(string.Empty));
				links.Add(DWMenuItems.GetMenuLink(menu, string.Empty));
				// The anonymous types in these projections have the same property names and order,
				// so they share one type and can be combined. Union drops any entry whose Text,
				// URL and target equal an earlier one, while Concat below keeps duplicates.
				var bookmarks = links.Select(lnk => new { Text = lnk.Text, URL = lnk.URL, target = lnk.target }).Union(
					this.MenuItemPath.Select(itm => new { MenuItem = itm, Link = DWMenuItems.GetMenuItemLink(menu, itm, string.Empty, this.Request) }).Select(a => new { Text = a.Link.Text, URL = a.Link.URL, target = a.Link.target }));
				if (this.DateFolder == null) // DateFolder should be null but....
					bookmarks = bookmarks.Union(this.MenuFileItemPath.Select(itm => new { MenuItem = itm, Link = DWMenuItems.GetMenuFileItemLink(menu, dvMenuItem, itm, string.Empty, this.Request) }).Select(a => new { Text = a.Link.Text, URL = a.Link.URL, target = a.Link.target }));
				else
				{
					// With a date folder, the breadcrumb shows the folders above the file, then a
					// crumb for the date itself, then the file linked back to the current page
					// URL.
					List<DVFileItem> dateFolderPaths = this.MenuFileItemPath.GetRange(0, this.MenuFileItemPath.Count - 1);
					bookmarks = bookmarks.Union(dateFolderPaths.Select(itm => new { MenuItem = itm, Link = DWMenuItems.GetMenuFileItemLink(menu, dvMenuItem, itm, string.Empty, this.Request) }).Select(a => new { Text = a.Link.Text, URL = a.Link.URL, target = a.Link.target }));
					{
						DWMenuItems.MenuLink dateFolderLink = GetDateFolderMenuLink(menu, dvMenuItem, dateFolderPaths);
						bookmarks = bookmarks.Concat(new[] { new { Text = dateFolderLink.Text, URL = dateFolderLink.URL, target = dateFolderLink.target } });
					}
					{
						DWMenuItems.MenuLink fileItemLink = DWMenuItems.GetMenuFileItemLink(menu, dvMenuItem, this.MenuFileItemPath.Last(), string.Empty, this.Request);
						bookmarks = bookmarks.Concat(new[] { new { Text = fileItemLink.Text, URL = this.Context.Request.Url.ToString(), target = fileItemLink.target } });
					}
				}
				// Page Title
				this.Page.Title = DWDisplay.BuildPageTitle(bookmarks.Last().Text);
				// clean exec menu item
				if (dvAdditionalMenuItem is DVMenuExeItem)
				{
					// The "Result" crumb reloads this page with the same query string minus its
					// exec part.
					NameValueCollection queryString = HttpUtility.ParseQueryString(Request.QueryString.ToString());
					DVQS.RemoveExec(queryString);
					List<DWMenuItems.MenuLink> addon = new List<DWMenuItems.MenuLink>();
					addon.Add(new DWMenuItems.MenuLink() { Text = "Result", Title = "Result", URL = "~/Menus/Display.aspx" + DVQS.BuildQS(queryString), target = "" });
					bookmarks = bookmarks.Union(addon.Select(x => new { Text = x.Text, URL = x.URL, target = x.target }));
				}
				// Render bookmarks
				ctrlNavBar.DataSource = bookmarks;
			}
			// Binding happens once for either branch, after the data source and calendar-mode
			// flags are set.
			ctrlNavBar.DataBind();

			// assign url to frame
			ifrContent.Attributes["src"] = urlDest;
		}
		UpdateFilesLocationsForBrowsing();
	}

	/// <summary>
	/// Builds the breadcrumb link for the DateFolder query value. It requires a non-null
	/// DateFolder, which both callers check, and a link URL containing '?', since the part after it
	/// is parsed.
	/// </summary>
	protected DWMenuItems.MenuLink GetDateFolderMenuLink(DVMenu dvMenu, DVMenuItem dvMenuItem, List<DVFileItem> folderItems)
	{
		DWMenuItems.MenuLink dateFolderLink = null;
		string url = string.Empty;
		if (folderItems.Count > 0)
		{
			// With folder entries the link targets MenuItemFileFolder.aspx for the deepest folder;
			// with none it targets MenuShareFolder.aspx for the shared folder menu item.
			dateFolderLink = DWMenuItems.GetMenuFileItemLink(dvMenu, dvMenuItem, folderItems.Last(), string.Empty, this.Request);
			url = "~/Menus/MenuItemFileFolder.aspx";
		}
		else
		{
			dateFolderLink = DWMenuItems.GetMenuItemLink(dvMenu, this.MenuItemPath.Last(), string.Empty, this.Request);
			url = "~/Menus/MenuShareFolder.aspx";
		}

		// build date text from string YYYYMM or YYYYMMDD (MM/yyyy and dd/MM/yyyy)
		NameValueCollection queryStringCollection = HttpUtility.ParseQueryString(dateFolderLink.URL.Split(new char[] { '?' })[1]);
		// The query string keeps the source link's parameters and gains the date folder, then is
		// re-attached to the chosen page.
		DVQS.SetDateFolder(queryStringCollection, this.DateFolder);
		dateFolderLink.URL = url + DVQS.BuildQS(queryStringCollection);
		// build text
		string dateText = this.DateFolder;
		// A six-character yyyyMM value is shown as month, the culture's date separator, then year,
		// such as MM/yyyy when the separator is a slash. Eight characters give the culture's short
		// date. Any other length is shown unchanged, and a value ParseExact cannot read throws
		// FormatException.
		switch (this.DateFolder.Length)
		{
			case 6: //YYYYMM
				string format = "MM" + DateTimeFormatInfo.CurrentInfo.DateSeparator + "yyyy";
				dateText = DateTime.ParseExact(this.DateFolder, "yyyyMM", CultureInfo.InvariantCulture).ToString(format);
				break;
			case 8: //YYYYMMDD
				dateText = DateTime.ParseExact(this.DateFolder, "yyyyMMdd", CultureInfo.InvariantCulture).ToShortDateString();
				break;
		}
		dateFolderLink.Text = dateText;
		return dateFolderLink;
	}

	/// <summary>
	/// Only for a shared folder with ShowAsCalendar set: it finds the dated siblings of the current
	/// file and points the nav bar's previous, next and parent buttons at them, disabling any
	/// button with no target.
	/// </summary>
	protected void UpdateFilesLocationsForBrowsing()
	{
		// get menu and menu item
		string strMenuID = MenuID; // menu alias
		Int64 lngMenuItemID = Int64.Parse(MenuItemID);
		DVMenu menu = DWState.DVUser.GetMenu(strMenuID);
		DVMenuItem dvMenuItem = menu.GetMenuItem(lngMenuItemID, this.FileItemID);
		if (dvMenuItem is DVMenuSharedFolderItem)
		{
			DVMenuSharedFolderItem dvMenuSharedFolderItem = (DVMenuSharedFolderItem)dvMenuItem;
			if (dvMenuSharedFolderItem.ShowAsCalendar == true) // navigate only is considered as a shared folder
			{
				ctrlNavBar.ShowNavigationButtons = true;
				string menuItemId = this.FileItemID;
				// For group shared folders the first path component is removed before lookup.
				// Despite the indentation, only this assignment depends on the condition; the
				// lookups below run for every calendar folder.
				if (dvMenuSharedFolderItem.IsGroupSharedFolder)
					menuItemId = DVMenuSharedFolderItem.PathRemoveComponent(menuItemId, 0).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
					DVFileItem currFileItem = dvMenuSharedFolderItem.GetMenuItem(menuItemId, DWState.DVUser, false);
					// GetDirectoryName can return backslashes, so they are swapped back to '/' to
					// match the item ids.
					string fileItemFather = Path.GetDirectoryName(menuItemId).Replace(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
					DVFileItem currFileItemFather = dvMenuSharedFolderItem.GetMenuItem(fileItemFather, DWState.DVUser, false);
					// When no parent folder item is found, the shared folder's root file list is
					// searched instead.
					DVFileItemList parentListFileItems = currFileItemFather != null ? currFileItemFather.Items : dvMenuSharedFolderItem.FileItems;
					// In a multi-files folder, several file series share the calendar, so every
					// match below also requires the same Prefix and Suffix as the current file.
					bool isParentListFileItemsMultiFiles = parentListFileItems.IsCalendarFolderMultiFiles;
					DVFileItem nextFileItem = null;
					// Next is the earliest file of the same calendar type dated after the current
					// one; with same-type files on days 1, 5 and 9 and the current on day 5, next
					// is day 9 and previous is day 1.
					nextFileItem = parentListFileItems.Where((DVFileItem f) =>
					{
						if (f.CalendarFileType != currFileItem.CalendarFileType)
						{
							return false;
						}
						if (f.CalendarDateTime <= currFileItem.CalendarDateTime)
						{
							return false;
						}
						if (isParentListFileItemsMultiFiles == false)
						{
							return true;
						}
						if (f.Prefix != currFileItem.Prefix)
						{
							return false;
						}
						return f.Suffix == currFileItem.Suffix;
					}).OrderBy(((DVFileItem f) => f.CalendarDateTime)).FirstOrDefault<DVFileItem>();
					DVFileItem prevFileItem = null;
					if (isParentListFileItemsMultiFiles)
					{
						// Previous is the latest same-type file dated strictly before the current
						// one: ascending order, then the last match.
						prevFileItem = parentListFileItems.Where((DVFileItem f) =>
						{
							if (f.CalendarFileType != currFileItem.CalendarFileType)
							{
								return false;
							}
							if (f.CalendarDateTime >= currFileItem.CalendarDateTime)
							{
								return false;
							}
							if (f.Prefix != currFileItem.Prefix)
							{
								return false;
							}
							return f.Suffix == currFileItem.Suffix;
						}).OrderBy(((DVFileItem f) => f.CalendarDateTime)).LastOrDefault<DVFileItem>();
					}
					else
					{
						prevFileItem = parentListFileItems.Where((DVFileItem f) =>
						{
							if (f.CalendarFileType != currFileItem.CalendarFileType)
							{
								return false;
							}
							return f.CalendarDateTime < currFileItem.CalendarDateTime;
						}).OrderBy(((DVFileItem f) => f.CalendarDateTime)).LastOrDefault<DVFileItem>();
					}
					DVFileItem parentFileItem = null;
					DVCalendarFileType calendarFileType = currFileItem.CalendarFileType;
					// Daily files have the Monthly file of the same year and month as their
					// parent, and Monthly files the Yearly file of the same year. Any other type
					// gets no parent, so the parent button is disabled.
					if (calendarFileType == DVCalendarFileType.Daily)
					{
						if (isParentListFileItemsMultiFiles)
						{
							parentFileItem = parentListFileItems.Where((DVFileItem f) =>
							{
								if (f.CalendarFileType != DVCalendarFileType.Monthly)
								{
									return false;
								}
								if (f.CalendarDateTime.Year != currFileItem.CalendarDateTime.Year)
								{
									return false;
								}
								if (f.CalendarDateTime.Month != currFileItem.CalendarDateTime.Month)
								{
									return false;
								}
								if (f.Prefix != currFileItem.Prefix)
								{
									return false;
								}
								return f.Suffix == currFileItem.Suffix;
							}).FirstOrDefault<DVFileItem>();
						}
						else
						{
							parentFileItem = parentListFileItems.Where((DVFileItem f) =>
							{
								if (f.CalendarFileType != DVCalendarFileType.Monthly)
								{
									return false;
								}
								if (f.CalendarDateTime.Year != currFileItem.CalendarDateTime.Year)
								{
									return false;
								}
								return f.CalendarDateTime.Month == currFileItem.CalendarDateTime.Month;
							}).FirstOrDefault<DVFileItem>();
						}
					}
					else if (calendarFileType == DVCalendarFileType.Monthly)
					{
						if (isParentListFileItemsMultiFiles)
						{
							parentFileItem = parentListFileItems.Where((DVFileItem f) =>
							{
								if (f.CalendarFileType != DVCalendarFileType.Yearly)
								{
									return false;
								}
								if (f.CalendarDateTime.Year != currFileItem.CalendarDateTime.Year)
								{
									return false;
								}
								if (f.Prefix != currFileItem.Prefix)
								{
									return false;
								}
								return f.Suffix == currFileItem.Suffix;
							}).FirstOrDefault<DVFileItem>();
						}
						else
						{
							parentFileItem = parentListFileItems.Where((DVFileItem f) =>
							{
								if (f.CalendarFileType != DVCalendarFileType.Yearly)
								{
									return false;
								}
								return f.CalendarDateTime.Year == currFileItem.CalendarDateTime.Year;
							}).FirstOrDefault<DVFileItem>();
						}
					}
					// The incoming view type and the calendar flag are passed into every built
					// URL, so navigating keeps the same display mode.
					string dqsFromViewType = DVQS.GetFromViewType(Request.QueryString);
					if (prevFileItem != null)
					{
						string dateUrl = DWDisplay.GetYYYYMMDDDateFromFileItem(prevFileItem);
						ctrlNavBar.PreviousNavigateUrl = DWDisplay.BuildURLShortcutWithCalendarInfos(string.Empty, menu, dvMenuItem, prevFileItem, dateUrl, dqsFromViewType, this.CalendarToolbar);
					}
					else
					{
						ctrlNavBar.PreviousEnabled = false;
					}
					if (nextFileItem != null)
					{
						string dateUrl = DWDisplay.GetYYYYMMDDDateFromFileItem(nextFileItem);
						ctrlNavBar.NextNavigateUrl = DWDisplay.BuildURLShortcutWithCalendarInfos(string.Empty, menu, dvMenuItem, nextFileItem, dateUrl, dqsFromViewType, this.CalendarToolbar);
					}
					else
					{
						ctrlNavBar.NextEnabled = false;
					}
					if (parentFileItem != null)
					{
						string dateUrl = DWDisplay.GetYYYYMMDDDateFromFileItem(parentFileItem);
						ctrlNavBar.ParentNavigateUrl = DWDisplay.BuildURLShortcutWithCalendarInfos(string.Empty, menu, dvMenuItem, parentFileItem, dateUrl, dqsFromViewType, this.CalendarToolbar);
					}
					else
					{
						ctrlNavBar.ParentEnabled = false;
					}
			}
		}

	}
	#endregion

	#region Local Constants

	/// <summary>
	/// ViewState key for the FileItem property.
	/// </summary>
	[NonSerialized]
	const string CST_DVFileItem = "_DVFileItem";

	#endregion
}
