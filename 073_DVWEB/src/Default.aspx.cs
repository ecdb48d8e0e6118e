/*
 * Builds the main shell page. Page_PreInit checks the user-access licence and the device type and
 * may redirect, Page_Load shows sections and trees according to the current user's rights, and
 * OnPreRender fills the menu and flow trees only when they are empty. The menu tree loads lazily:
 * each menu that loaded without error gets a placeholder child so it can be expanded, and
 * expanding a node calls LoadSelectedNode. That method maps the node's query string back to menu
 * objects and replaces the placeholder with real folders or file folders. UrlForIFrameContent
 * hands a pending URL from shared state to the content frame once, then clears it.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using DVBLL;
using System.Web.Caching;

using DVWEB;
using ZalviRo;
using DVWEBRES = Resources.Resources;

public partial class Default : System.Web.UI.Page
{
    /// <summary>
    /// Target name passed to every menu, folder and file link built in this class.
    /// </summary>
    String _target = "viewContent";

    #region Page event handlers

    protected void Page_Load(object sender, System.EventArgs e)
    {
        DVUser u = DWState.DVUser;

        //sections
        liCreateSection.Visible = u.CanCreateDashboard || u.CanCreatePivot;
        liPublishSection.Visible = u.CanManageFlows;
        // The tasks section needs both the scheduled-tasks licence and a task or schedule right;
        // without the licence it stays hidden whatever the user's rights.
        if (Global.IsLicenceScheduledTasks)
        {
            liTasksSection.Visible = u.CanCreateTask || u.CanCreateSchedule;
        }
        else
        {
            liTasksSection.Visible = false;
        }
        // filters
        treeCreateDashboard.Visible = u.CanCreateDashboard;
        treeCreatePivotTable.Visible = u.CanCreatePivot;
        treeUsers.Visible = u.CanManageUsers;
        treeSecure.Visible = u.IsAdministrator;

        String lcid = DWCookie.Language;
    } //Page_Load

    protected void Page_PreInit(object sender, System.EventArgs e)
    {
        // A non-empty result string means the access licence was refused, and that string is
        // passed on to the licence issue page.
        string sLicenseResult = DVLicense.SetSecureUserAccessLicenseWP(Global.UALTimeout, DVLicense.ual_lictype.EBIS, DWState.DVUser.User, ZalviroUri.GetUserHostAddress(HttpContext.Current.Request), HttpContext.Current.Session.SessionID, DWState.LeoCnxID);
        if (sLicenseResult != string.Empty)
        {
            Global.RedirectToLicenseIssuePage(HttpContext.Current.Response, sLicenseResult);
        }
        // Handled devices are redirected to the home root link instead of getting this shell page.
        if (Global.IsHandledDevice(Request.ServerVariables["HTTP_USER_AGENT"]))
        {
            Response.Redirect(DWState.GetHomeRootLink("").URL);
        }
        // set style
        this.Page.Theme = DWCookie.Theme;
        // set page title        
        this.Page.Title = DWDisplay.BuildPageTitle();
    } //Page_PreInit

    #endregion Page event handlers

    #region Local methods

    protected string UrlForIFrameContent
    {
        get
        {
            string url;

            // With nothing pending, the frame shows Home.aspx.
            if (DWState.ViewContentToDisplay == null)
            {
                url = "Home.aspx";
            }
            else
            {
                // A refresh=parent flag is removed before the URL is used. For example,
                // 'Report.aspx?id=3&refresh=parent' becomes 'Report.aspx?id=3'. When the & form is
                // present, the ? form is not checked.
                if (DWState.ViewContentToDisplay.IndexOf("&refresh=parent") > 0)
                {
                    DWState.ViewContentToDisplay = DWState.ViewContentToDisplay.Replace("&refresh=parent", "");
                }
                else if (DWState.ViewContentToDisplay.IndexOf("?refresh=parent") > 0)
                {
                    DWState.ViewContentToDisplay = DWState.ViewContentToDisplay.Replace("?refresh=parent", "");
                }

                url = DWState.ViewContentToDisplay;
                // The pending URL is consumed here, so the next read returns Home.aspx unless
                // something sets a new one.
                DWState.ViewContentToDisplay = null;
            }

            return url;
        }
    } //UrlForIFrameContent

    #endregion Local methods

    #region Overridden methods

    protected override void InitializeCulture()
    {
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    } //InitializeCulture

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);

        // Trees are filled only when they have no nodes, so nodes already present are not rebuilt;
        // Logo_OnClick empties them to force a reload.
        if (this.treeMenuItems.Nodes.Count == 0)
        {
            this.LoadTreeMenuItems();
        }

        if (this.treeFlows.Nodes.Count == 0)
        {
            DWFlows.Init(this.treeFlows); 
        }
    } //OnPreRender

    #endregion Overridden methods

    #region Menu Items

    protected void LoadTreeMenuItems()
    {
        var user = DWState.DVUser;

        // ExpandDepth is set before the null-user check, so it applies even when no user is
        // loaded.
        treeMenuItems.ExpandDepth = 0;

        if (user == null)
        {
            return;
        }

        foreach (var menu in user.DVMenus)
        {
            var menuLink = DWMenuItems.GetMenuLink(menu, _target);

            TreeNode node = new ZalviRo.Web.UI.Controls.TreeNode()
            {
                ImageUrl = menuLink.ImageUrl,
                Text = menuLink.Text,
                cssClass = menuLink.CssClass,
                NavigateUrl = menuLink.URL,
                Target = menuLink.target,
            };

            treeMenuItems.Nodes.Add(node);

            // Menus without a loading error get a single placeholder child so they can be
            // expanded. LoadSelectedNode recognises it by this exact text and swaps it for the
            // real items.
            if (menu.LoadingError == null)
            {
                node.ChildNodes.Add(new ZalviRo.Web.UI.Controls.TreeNode() { Text = "__zalviroDummy", cssClass = "zalviroMNUItemTreeNode zalviroDummy" });
            }
        }
    } //LoadTreeMenuItems

    /// <summary>
    /// Rebuilds a node's children from the menu's root items when folder is null, otherwise from
    /// the folder's items. Hidden and non-folder items are skipped, and plain menu folders are
    /// walked recursively right away.
    /// </summary>
    protected void LoadTreeMenuItems(DVMenu menu, DVMenuFolderItem folder, TreeNode node)
    {
        node.ChildNodes.Clear();

        var list = folder == null ? menu.MenuItems : folder.MenuItems;

        if (list == null)
            return;

        foreach (var item in list)
        {
            if (!item.Visible) continue;

            if (DWMenuItems.IsFolder(item))
            {
                var menuLink = DWMenuItems.GetMenuItemLink(menu, item, _target);

                TreeNode child = new ZalviRo.Web.UI.Controls.TreeNode()
                {
                    ImageUrl = menuLink.ImageUrl,
                    Text = menuLink.Text,
                    cssClass = menuLink.CssClass,
                    NavigateUrl = menuLink.URL,
                    Target = menuLink.target,
                };
                (child as ZalviRo.Web.UI.Controls.TreeNode).cssClass = menuLink.CssClass;
                node.ChildNodes.Add(child);

                if (item is DVMenuFolderItem)
                {
                    LoadTreeMenuItems(menu, (DVMenuFolderItem)item, child);
                }
                // Shared folders get a placeholder instead of recursion, so their file content is
                // fetched only when the node is expanded.
                if (item is DVMenuSharedFolderItem)
                {
                    child.ChildNodes.Add(new ZalviRo.Web.UI.Controls.TreeNode() { Text = "dummy", cssClass = "zalviroMNUItemTreeNode zalviroDummy" });
                }
            }
        }
    } //LoadTreeMenuItems

    /// <summary>
    /// Adds folder-type file items under node, reading the shared folder's root list when folder is
    /// null. FOLDER and GLIMPSE_FOLDER entries get a placeholder for deferred loading; SUBFOLDER
    /// entries are filled recursively at once.
    /// </summary>
    protected void LoadTreeFileItems(DVMenu menu, DVMenuSharedFolderItem shared, DVFileItem folder, TreeNode node)
    {
        var list = folder == null ? shared.FileItems : folder.Items;

        foreach (var fileItem in list)
        {
            if (fileItem.IsHidden || DWMenuItems.IsFolder(fileItem) == false) continue;

            var menuLink = DWMenuItems.GetFileItemLink(menu, shared, fileItem, _target);

            TreeNode child = new ZalviRo.Web.UI.Controls.TreeNode()
            {
                ImageUrl = menuLink.ImageUrl,
                Text = menuLink.Text,
                cssClass = menuLink.CssClass,
                NavigateUrl = menuLink.URL,
                Target = menuLink.target,
            };
            node.ChildNodes.Add(child);

            switch (fileItem.Type)
            {
                case DVFileItemType.FOLDER:
                case DVFileItemType.GLIMPSE_FOLDER:
                    child.ChildNodes.Add(new ZalviRo.Web.UI.Controls.TreeNode() { Text = "dummy", cssClass = "zalviroMNUItemTreeNode zalviroDummy" });
                    break;
                case DVFileItemType.SUBFOLDER:
                    this.LoadTreeFileItems(menu, shared, fileItem, child);
                    break;
            }
        }
    } //LoadTreeFileItems

    protected void LoadSelectedNode(TreeNode node)
    {
        var user = DWState.DVUser;

        // Only the part from '?' onward is parsed, so the node's NavigateUrl must contain a '?';
        // without one IndexOf returns -1 and Substring throws.
        var qs = System.Web.HttpUtility.ParseQueryString(node.NavigateUrl.Substring(node.NavigateUrl.IndexOf('?')));

        DVMenu menu = null;
        DVMenuSharedFolderItem shared = null;
        DVMenuItem menuItem = null, menuFileItem = null;
        DVFileItem folderFileItem = null, selectedFileItem = null;

        DWDisplay.GetMenuItemFromQS(user, user.DVMenus, qs, true, ref menu, ref shared, ref menuItem, ref folderFileItem, ref selectedFileItem, ref menuFileItem);

        // A null menuItem means the node is a top-level menu. It is loaded only while its sole
        // child is still the placeholder, so later expansions do not rebuild it.
        if (menuItem == null)
        {
            //load menu content
            if (node.ChildNodes.Count == 1 && node.ChildNodes[0].Text == "__zalviroDummy")
            {
                this.LoadTreeMenuItems(menu, null, node);

                // LoadTreeMenuItems cleared the placeholder first, so a menu that failed to load
                // ends up with no children and the error style.
                if (menu.LoadingError != null)
                {
                    (node as ZalviRo.Web.UI.Controls.TreeNode).cssClass = "zalviroMNUTreeNode zalviroDVMenuError";
                }
            }
        }
        else
        {
            // A node that resolves to a menu item but to no file item is removed from its parent.
            if (selectedFileItem == null && menuFileItem == null)
            {
                //remove node
                if (node.Parent != null)
                {
                    node.Parent.ChildNodes.Remove(node);
                }
            }
            else
            {
                // Shared-folder content is reloaded for the user on every expansion before its
                // folder-type entries are added.
                if ((menuFileItem != null) && (menuFileItem is DVMenuSharedFolderItem))
                {
                    node.ChildNodes.Clear();
                    shared.LoadSharedFolderContent(user, false);
                    LoadTreeFileItems(menu, shared, null, node);
                }

                if (folderFileItem != null)
                {
                    // Only FOLDER and GLIMPSE_FOLDER nodes are reloaded here; SUBFOLDER children
                    // were already built by LoadTreeFileItems.
                    switch (folderFileItem.Type)
                    {
                        case DVFileItemType.FOLDER:
                        case DVFileItemType.GLIMPSE_FOLDER:
                            node.ChildNodes.Clear();
                            shared.LoadFolderContent(user, folderFileItem);
                            LoadTreeFileItems(menu, shared, folderFileItem, node);
                            break;
                    }
                }
            }
        }
    } //LoadSelectedNode
    
    #endregion Menu Items

    #region Tasks

    protected void upanTasks_PreRender(object sender, System.EventArgs e)
    {
        // Task tree setup runs on every pre-render of the tasks update panel, using the page's
        // view state and the session.
        DWTasks.Init(this.ViewState, this.treeTasks, Session);
    } //upanTasks_PreRender

    #endregion Tasks

    #region UI event handlers

    protected void Logo_OnClick(object sender, EventArgs e)
    {
        // The trees are emptied so OnPreRender rebuilds them, and the user is reset to null before
        // the redirect ends the response.
        treeTasks.Nodes.Clear();
        treeFlows.Nodes.Clear();
        treeMenuItems.Nodes.Clear();

        DWState.DVUser = null;
        Response.Redirect("Default.aspx", true);
    } //Logo_OnClick    

    protected void treeMenuItems_TreeNodeExpanded(object sender, TreeNodeEventArgs e)
    {
        // Expanded node is a DV Report, ajust nav state to 'Browse'
        DWState.NavMenuState = DVNavMenuState.Browse;

        // Navigation state is switched to Browse before the expanded node's children are loaded.
        LoadSelectedNode(e.Node);
    } //treeMenuItems_TreeNodeExpanded

    #endregion UI event handlers
} //Default
