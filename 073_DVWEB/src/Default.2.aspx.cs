/*
 * Builds the main frame page. PreInit checks the user-access licence and sends mobile devices to
 * the home link. Page_Load shows or hides sections and trees according to the current user's
 * rights, and OnPreRender fills any empty menu and flow tree. The menu tree loads lazily: each
 * root gets a placeholder child so it can be expanded. Expanding a node calls LoadSelectedNode,
 * which resolves the node's URL query string into menu objects and replaces the placeholder with
 * folder or file-item children. UrlForIFrameContent hands a pending content URL to the iframe once
 * and then clears it.
 */
using System;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using DVBLL;
using DVWEB;

using ZalviRo;
using ZalviRo.Web.Protocol;

public partial class Default : System.Web.UI.Page
{
    /// <summary>
    /// Frame name given to every generated link, so menu entries open in the content frame rather
    /// than replacing this page.
    /// </summary>
    private string _target = "viewContent";

    /// <summary>
    /// Reading this consumes DWState.ViewContentToDisplay: it is set to null afterwards, so a
    /// second read returns Home.aspx until something stores a new URL.
    /// </summary>
    protected string UrlForIFrameContent
    {
        get
        {
            string url;

            if (DWState.ViewContentToDisplay == null)
            {
                url = "Home.aspx";
            }
            else
            {
                // The ampersand form is tried first; when the marker is the first parameter the
                // question-mark form is removed instead, e.g. "Report.aspx?refresh=parent" becomes
                // "Report.aspx" and "Report.aspx?id=3&refresh=parent" becomes "Report.aspx?id=3".
                if (DWState.ViewContentToDisplay.IndexOf("&refresh=parent") > 0)
                {
                    DWState.ViewContentToDisplay = DWState.ViewContentToDisplay.Replace("&refresh=parent", "");
                }
                else if (DWState.ViewContentToDisplay.IndexOf("?refresh=parent") > 0)
                {
                    DWState.ViewContentToDisplay = DWState.ViewContentToDisplay.Replace("?refresh=parent", "");
                }

                url = DWState.ViewContentToDisplay;
                DWState.ViewContentToDisplay = null;
            }

            return url;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        DVUser user = DWState.DVUser;
        liCreateSection.Visible = user.CanCreateDashboard || user.CanCreatePivot;
        liPublishSection.Visible = user.CanManageFlows;

        // The task section needs both the scheduled-tasks licence and a task or schedule right;
        // without the licence it is hidden whatever the rights.
        if (Global.IsLicenceScheduledTasks == true)
        {
            liTasksSection.Visible = user.CanCreateTask || user.CanCreateSchedule;
        }
        else
        {
            liTasksSection.Visible = false;
        }

        treeCreateDashboard.Visible = user.CanCreateDashboard;
        treeCreatePivotTable.Visible = user.CanCreatePivot;

        treeUsers.Visible = user.CanManageUsers;
        treeSecure.Visible = user.IsAdministrator;

        string language = DWCookie.Language;
    }

    protected void Page_PreInit(object sender, EventArgs e)
    {
        // A non-empty result from the licence check is the address of the licence-issue page to
        // redirect to; an empty string lets the request continue.
        string Redirect = DVLicense.SetSecureUserAccessLicenseWP(Global.UALTimeout, DVLicense.ual_lictype.TYPE_ZALVIRO_LIC_PRODUCT_DV_DESKTOP, DWState.DVUser.User,
                                        ZalviroUri.GetUserHostAddress(HttpContext.Current.Request), HttpContext.Current.Session.SessionID, DWState.LeoCnxID);
        if (Redirect != String.Empty)
        {
            Global.RedirectToLicenseIssuePage(HttpContext.Current.Response, Redirect);
        }

        if (Global.IsHandledDevice(Request.ServerVariables["HTTP_USER_AGENT"]))
        {
            // Redirect to homepage if on mobile device.
            Response.Redirect(DWState.GetHomeRootLink(String.Empty).URL);
        }

        Page.Theme = DWCookie.Theme;
        Page.Title = DWDisplay.BuildPageTitle();
    }

    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);

        // Trees are loaded only when empty, so nodes already present are not added a second time;
        // Logo_OnClick clears them to force a fresh load.
        if (treeMenuItems.Nodes.Count == 0)
        {
            LoadTreeMenuItems();
        }

        if (treeFlows.Nodes.Count == 0)
            DWFlows.Init(treeFlows);
    }

    protected void LoadTreeMenuItems()
    {
        DVUser user = DWState.DVUser;
        // Depth 0 renders every menu root collapsed, so children are only requested when the user
        // expands a node.
        treeMenuItems.ExpandDepth = 0;

        if (user != null)
        {
            foreach (DVMenu menu in user.DVMenus)
            {
                DWMenuItems.MenuLink lnk = DWMenuItems.GetMenuLink(menu, _target);
                ZalviRo.Web.UI.Controls.TreeNode rootNode = new ZalviRo.Web.UI.Controls.TreeNode();

                rootNode.ImageUrl = lnk.ImageUrl;
                rootNode.Text = lnk.Text;
                rootNode.cssClass = lnk.CssClass;
                rootNode.NavigateUrl = lnk.URL;
                rootNode.Target = lnk.target;
                treeMenuItems.Nodes.Add(rootNode);

                // Only menus that loaded without error get the placeholder child that makes the
                // node expandable; LoadSelectedNode recognises that exact text to know the real
                // children are still missing.
                if (menu.LoadingError == null)
                {
                    rootNode.ChildNodes.Add(new ZalviRo.Web.UI.Controls.TreeNode { Text = "__zalviroDummy", cssClass = "zalviroMNUItemTreeNode zalviroDummy" });
                }
            }
        }
    }

    /// <summary>
    /// Rebuilds a node's children from a folder's items, or from the menu's top-level items when
    /// folder is null. Only visible folder entries are added. Plain menu folders recurse at once,
    /// while shared folders get a placeholder so their content is fetched only on expansion.
    /// </summary>
    protected void LoadTreeMenuItems(DVMenu menu, DVMenuFolderItem folder, TreeNode node)
    {
        node.ChildNodes.Clear();

        DVMenuItemList lstMenuItems = folder != null ? folder.MenuItems : menu.MenuItems;
        if (lstMenuItems == null)
            return;

        foreach (DVMenuItem menuItem in lstMenuItems)
        {
            if (menuItem.Visible == true && DWMenuItems.IsFolder(menuItem) == true)
            {
                DWMenuItems.MenuLink lnk = DWMenuItems.GetMenuItemLink(menu, menuItem, _target);
                ZalviRo.Web.UI.Controls.TreeNode childNode = new ZalviRo.Web.UI.Controls.TreeNode();

                childNode.ImageUrl = lnk.ImageUrl;
                childNode.Text = lnk.Text;
                childNode.cssClass = lnk.CssClass;
                childNode.NavigateUrl = lnk.URL;
                childNode.Target = lnk.target;
                childNode.cssClass = lnk.CssClass;
                node.ChildNodes.Add(childNode);

                if (menuItem is DVMenuFolderItem)
                {
                    LoadTreeMenuItems(menu, (DVMenuFolderItem)menuItem, childNode);
                }

                if (menuItem is DVMenuSharedFolderItem)
                {
                    childNode.ChildNodes.Add(new ZalviRo.Web.UI.Controls.TreeNode { Text = "dummy", cssClass = "zalviroMNUItemTreeNode zalviroDummy" });
                }
            }
        }
    }

    /// <summary>
    /// Same pattern for file items: hidden and non-folder items are skipped. Folder and DQMFolder
    /// get a placeholder and are loaded on demand, while CatalogFolder is expanded immediately by
    /// recursion.
    /// </summary>
    protected void LoadTreeFileItems(DVMenu menu, DVMenuSharedFolderItem shared, DVFileItem folder, TreeNode node)
    {
        DVFileItemList lstFileItems = folder != null ? folder.Items : shared.FileItems;

        foreach (DVFileItem fileItem in lstFileItems)
        {
            if (fileItem.IsHidden == false && DWMenuItems.IsFolder(fileItem) == true)
            {
                DWMenuItems.MenuLink lnk = DWMenuItems.GetFileItemLink(menu, shared, fileItem, _target, null, null);
                ZalviRo.Web.UI.Controls.TreeNode childNode = new ZalviRo.Web.UI.Controls.TreeNode();

                childNode.ImageUrl = lnk.ImageUrl;
                childNode.Text = lnk.Text;
                childNode.cssClass = lnk.CssClass;
                childNode.NavigateUrl = lnk.URL;
                childNode.Target = lnk.target;
                node.ChildNodes.Add(childNode);

                switch (fileItem.Type)
                {
                    case DVFileItemType.Folder:
                    case DVFileItemType.DQMFolder:
                        childNode.ChildNodes.Add(new ZalviRo.Web.UI.Controls.TreeNode { Text = "dummy", cssClass = "zalviroMNUItemTreeNode zalviroDummy" });
                        break;

                    case DVFileItemType.CatalogFolder:
                        LoadTreeFileItems(menu, shared, fileItem, childNode);
                        break;
                }
            }
        }
    }

    protected void LoadSelectedNode(TreeNode node)
    {
        DVUser user = DWState.DVUser;

        // Parses the node URL from the '?' onward into parameters that GetMenuItemFromQS resolves,
        // through the ref arguments, into the menu, shared folder, item, file and catalog objects.
        NameValueCollection QS = HttpUtility.ParseQueryString(node.NavigateUrl.Substring(node.NavigateUrl.IndexOf('?')));
        DVMenu menu = null; DVMenuSharedFolderItem shared = null; DVMenuItem menuItem = null; DVFileItem fileItem = null, fileItemCatalog = null; DVMenuItem exe = null;

        DWDisplay.GetMenuItemFromQS(user, user.DVMenus, QS, true,
                                    ref menu, ref shared, ref menuItem, ref fileItem, ref fileItemCatalog, ref exe);

        // No menu item means the node is a menu root. It is filled only while it still holds just
        // the placeholder, and gets an error class if the menu reports a loading error.
        if (menuItem == null)
        {
            if (node.ChildNodes.Count == 1 && node.ChildNodes[0].Text == "__zalviroDummy")
            {
                LoadTreeMenuItems(menu, null, node);

                if (menu.LoadingError != null)
                {
                    ((ZalviRo.Web.UI.Controls.TreeNode)node).cssClass = "zalviroMNUTreeNode zalviroDVMenuError";
                }
            }
            return;
        }

        // An item that resolves to neither an executable nor a catalog file is dropped from the
        // tree, and nothing further is loaded.
        if (exe == null && fileItemCatalog == null)
        {
            if (node.Parent != null)
            {
                node.Parent.ChildNodes.Remove(node);
            }
            return;
        }

        // Shared folders have their content reloaded for the user before the node is refilled from
        // the folder's top-level file list.
        if (exe != null && exe is DVMenuSharedFolderItem)
        {
            node.ChildNodes.Clear();
            shared.LoadSharedFolderContent(user, false);


            LoadTreeFileItems(menu, shared, null, node);
        }

        // Folder and DQMFolder items load that folder's content and list its items; other file
        // types leave the node as it is.
        if (fileItem != null)
        {
            switch (fileItem.Type)
            {
                case DVFileItemType.Folder:
                case DVFileItemType.DQMFolder:
                    node.ChildNodes.Clear();
                    shared.LoadFolderContent(user, fileItem);
                    LoadTreeFileItems(menu, shared, fileItem, node);
                    break;
            }
        }
    }

    protected void upanTasks_PreRender(object sender, EventArgs e)
    {
        // The task tree is re-initialised every time its update panel pre-renders, using the
        // page's view state and the session.
        DWTasks.Init(ViewState, treeTasks, Session);
    }

    /// <summary>
    /// Clears all three trees and the session's user before redirecting, so Default.aspx is rebuilt
    /// from scratch on the next request.
    /// </summary>
    protected void Logo_OnClick(object sender, EventArgs e)
    {
        treeTasks.Nodes.Clear();
        treeFlows.Nodes.Clear();
        treeMenuItems.Nodes.Clear();
        DWState.DVUser = null;
        Response.Redirect("Default.aspx", true);
    }

    protected void treeMenuItems_TreeNodeExpanded(object sender, TreeNodeEventArgs e)
    {
        // Switches the navigation state to Browse before the expanded node's children are loaded.
        DWState.NavMenuState = DVNavMenuState.Browse;
        LoadSelectedNode(e.Node);
    }
}
