/*
 * Shows the parameter page for one runnable menu item and drives the item's asynchronous run. Each
 * request first resolves the menu, folder, file and runnable item into the page's fields in
 * Page_Load. The run buttons then validate the parameters, reset the run and send the browser back
 * to this page with exec set to "2". On that load a status timer starts, and each tick polls
 * DWAsyncProcess until the run ends, then redirects to Display.aspx or, for a local export, to
 * Download.ashx. OnPreRender builds the breadcrumb, the output format and every share link from
 * the same fields, keeping the run state and OData info in ViewState.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.IO;
using System.Diagnostics;
using System.Web;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;
using ZalviRo.Web;
using DVWEB;
using Newtonsoft.Json;
using DVBLL;
using DVBLL.OData;

public partial class DVWEB_Menus_ShowParameters : System.Web.UI.Page
{
    #region Member variables

    /// <summary>
    /// Filled again by GetMenuItem on every request and never saved, so event handlers and
    /// OnPreRender can only read them after Page_Load has run.
    /// </summary>
    private DVMenu _dvMenu ;
    private DVMenuSharedFolderItem _dvMenuSharedFolderItem;
    private DVMenuItem _dvMenuItem ;
    private DVFileItem _dvFileItem;
    /// <summary>
    /// The output file item. A ".xpt" extension here makes a report count as "Pivot" in the access
    /// record and leaves the task and pivot buttons at their markup defaults.
    /// </summary>
    private DVFileItem _dvFileItemOut;
    /// <summary>
    /// The runnable item. While it is null, OnPreRender builds only the breadcrumb and skips
    /// format, status and shortcut setup.
    /// </summary>
    private DVMenuExeItem _dvMenuExeItem;
    #endregion

    #region Public properties

    /// <summary>
    /// Kept in ViewState so it survives postbacks, timer ticks included; a first GET has no entry
    /// and reads as Idle.
    /// </summary>
    protected PageState State
    {
        get
        {
            var ret = ViewState["PageState"] ?? PageState.Idle;
            return (PageState)ret;
        }
        set
        {
            ViewState["PageState"] = value;
        }
    }


    /// <summary>
    /// Null means not computed yet. UpdateODataInfo fills it once, and later postbacks reuse the
    /// stored value.
    /// </summary>
    private DVBLL.OData.ODataInfo oDataInfo
    {
        get { return (DVBLL.OData.ODataInfo)ViewState["ODataInfo"]; }
        set { ViewState["ODataInfo"] = value; }
    }

    protected enum PageState { Idle, Running };

    #endregion


    #region Page events

    protected void Page_Load(object sender, EventArgs e)
    {
        if (IsPostBack)
        {
            // On a postback Global.ManageNewSession is called before anything else on the page.
            Global.ManageNewSession(Session, Response);
        }

        // Must come first, because the access record and the redirect below both test the resolved
        // fields.
        GetMenuItem(out _dvMenu, out _dvMenuSharedFolderItem, out _dvMenuItem, out _dvFileItem, out _dvFileItemOut, out _dvMenuExeItem);

        // Sends an access record only on a first GET of a runnable item, and only when exec is
        // neither "1" nor "2". After Run redirects here with exec=2, the reload sends no second
        // record.
        if (!IsPostBack && (_dvMenuExeItem != null) && (DVQS.GetExec(Request.QueryString) != "1") && (DVQS.GetExec(Request.QueryString) != "2"))
        {
            string menuItemType = null;
            string menuItemPath = _dvMenuExeItem.ItemPath;
            string menuItemName = _dvMenuExeItem.Text;
            // A report whose output file ends in ".xpt", in any letter case, is recorded as
            // "Pivot". Other items take their description from GetDescItemType, and a null
            // description sends nothing.
            if (_dvMenuExeItem.SECHLPSXItemType == DVBLL.SECHLPSXMenuItemType.Report && _dvFileItemOut != null && _dvFileItemOut.Extension != null && _dvFileItemOut.Extension.ToLower() == ".xpt")
            {
                menuItemType = "Pivot";
            }
            else
            {
                menuItemType = DVWEB.DWMenuItems.GetDescItemType(_dvMenuExeItem.SECHLPSXItemType, false);
            }

            if (menuItemType != null)
            {
                // Takes the client address through the reverse-proxy helper rather than straight
                // from the request.
                DVLeoItemAccessParam leoAccessParam = new DVLeoItemAccessParam
                {
                    Time = DateTime.Now,
                    User = DWState.DVUser.User,
                    IP = DVBLL.DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(Context.Request),
                    CnxID = DWState.LeoCnxID,
                    MenuID = MenuID,
                    MenuItemID = MenuItemID,
                    MenuItemPath = menuItemPath,
                    MenuItemName = menuItemName,
                    MenuItemType = menuItemType,
                    Url = Context.Request.Url.OriginalString
                };
                DVLeo.SendLeoMenuItemAccess(leoAccessParam);
            }
        }

        // Redirect to Display.aspx if no parameter is needed
        if (_dvMenuExeItem == null && _dvFileItem != null && ".xpt" == _dvFileItem.Extension)
        {
            // The one-argument Redirect ends the response, so a ".xpt" file that has no runnable
            // item never reaches OnPreRender here.
            Response.Redirect("Display.aspx?" + Request.QueryString.ToString());
        }

    }

    protected override void InitializeCulture()
    {
        //Manage Locale
        DWWebInfo.InitializeCulture();
        // The locale is set up before the base culture handling runs.
        base.InitializeCulture();
    }


    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        // The parameters control gets this page's ViewState through this event, so both share one
        // StateBag.
        this.ParamsControl.StateBagEvent += new StateBagEventHandler(ParamControl_StateBagEvent);
        // Starts off here; only TimerStatus_Tick turns it on, once a run whose output is to be
        // saved has finished.
        timerDownload.Enabled = false;
    }


    protected void Page_PreInit(object sender, EventArgs e)
    {
        // ASP.NET accepts a theme only in PreInit, so it is set before the early return for
        // postbacks.
        Page.Theme = DWCookie.Theme;

        if (IsPostBack) return;

        // Only the first load resets the nav state; postbacks keep what the handlers set.
        DWState.NavMenuState = DVNavMenuState.Browse;
    }

    public StateBag WorkingState
    {
        get
        {
            return ViewState;
        }
    }

    /// <summary>
    /// Hands the page's ViewState to the parameters control.
    /// </summary>
    public StateBag ParamControl_StateBagEvent(object sender, EventArgs e)
    {
        return WorkingState;
    }

    private DVMenu CurMenu
    {
        get
        {
            // Looks the menu up again from the query-string alias on every read.
            String menuAlias = DVQS.GetMenuAlias(Request.QueryString);
            DVMenu dv = DWState.DVUser.GetMenu(menuAlias);
            return dv;
        }
    }
    /*
     * MenuID
     * MenuItemID
     * MenuItemType
     * FileItem
     */
    protected void GetMenuItem(out DVMenu dvMenu, out DVMenuSharedFolderItem dvMenuSharedFolderItem, out DVMenuItem dvMenuItem, out DVFileItem dvFileItem, out DVFileItem dvFileItemOut, out DVMenuExeItem dvMenuExeItem)
    {
        // All outputs are nulled first, so on an exception the caller still gets nulls rather than
        // partly filled values.
        dvMenu = null;
        dvMenuSharedFolderItem = null;
        dvMenuItem = null;
        dvFileItem = null;
        dvFileItemOut = null;
        dvMenuExeItem = null;
        DVUser dvUser = DWState.DVUser;

        DVMenuItem dviOut = null;

        try
        {
            bool debugMode = false;

            // A runnable item may already be cached in the request's state. It is resolved again
            // from the query string when none is cached, or when a first load carries end-user
            // parameters, and the new item is cached.
            DVMenuExeItem mei = DWState.GetMenuExeItem(Context);
            if ((mei == null) || (DVQS.ContainsEndUserParameters(Request.QueryString) && !IsPostBack))
            {
                DWDisplay.GetMenuItemFromQS(dvUser, dvUser.DVMenus, Request.QueryString, debugMode, ref dvMenu, ref dvMenuSharedFolderItem, ref dvMenuItem, ref dvFileItem, ref dvFileItemOut, ref dviOut);
                // dviOut must be null or a DVMenuExeItem; any other type throws
                // InvalidCastException, which the catch below reports.
                dvMenuExeItem = (DVMenuExeItem)dviOut;
                DWState.SetMenuExeItem(this.Context, dvMenuExeItem);
            }
            else
            {
                // The menu, folder and file are resolved from the query-string IDs, but the cached
                // runnable item is the one kept.
                DWDisplay.GetMenuItem(dvUser, dvUser.DVMenus, this.MenuID, this.MenuItemID, this.FileItemID, this.FileItemType, this.MenuItemType, this.MenuItemName, debugMode, ref dvMenu, ref dvMenuSharedFolderItem, ref dvMenuItem, ref dvFileItem, ref dvFileItemOut, ref dviOut);
                dvMenuExeItem = mei;
            }


            // Throws when no menu was found; the catch then shows that message instead of the page
            // failing.
            DWState.MenuAlias = dvMenu.Alias;
        }
        catch (Exception ex)
        {
            // HTML-encoded because exception text can carry query-string content.
            labError.Text = HttpUtility.HtmlEncode(ex.Message);
        }
    }

    protected void BuildURLShortcut(DWShortcutMode shortcutMode, DWOutputFormatInfo outputFormatInfo, ref NameValueCollection queryString, out string urlBase)
    {
        // Passes false for auto-run, so the URL built here never asks the target to run by itself.
        DWDisplay.BuildURLShortcut(ZalviRo.ZalviroUri.GetSchemeUserPaswordHostAndPort(Request), _dvMenu, _dvMenuItem, _dvFileItemOut, _dvMenuExeItem, false, shortcutMode, outputFormatInfo, ref queryString, out urlBase);
    }


    protected void Run(object sender, NameValueCollection queryString)
    {
        string urlBase;

        BuildURLShortcut(DWShortcutMode.Standard, CtrlOutputFormat.OutputFormatInfo, ref queryString, out urlBase);

        // Validation is skipped only when the page itself is the sender; every button handler
        // passes its button, so user clicks are validated. A failed validation leaves the page
        // unchanged.
        if ((sender != this) && !ParamsControl.PageValidate(_dvMenuExeItem))
            return;

        // Resets the run for the same user and query string that the redirected page will poll
        // with.
        DWAsyncProcess.Reset(DWState.DVUser, queryString);

        // Marks the target URL as an already reset run. On arrival OnPreRender starts the timer
        // without a second reset, and Page_Load logs no access.
        DVQS.SetExec(queryString, "2");

        string location = urlBase + DVQS.BuildQS(queryString);

        // Sent as a script block so the move also works inside partial postbacks. SerializeObject
        // gives a quoted, escaped JavaScript string, and replace leaves no history entry for the
        // parameter form.
        ScriptManager.RegisterClientScriptBlock(this, GetType(), "relocate", "window.location.replace(" + JsonConvert.SerializeObject(location) + ");", true);
    }

    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);

        DWState.NavMenuState = DVNavMenuState.Browse;

        string menuAlias = MenuID;
        string menuItemID = MenuItemID;

        DVMenu dvMenu = DWState.DVUser.GetMenu(menuAlias);
        List<DWMenuItems.MenuLink> fonctionLinks = new List<DWMenuItems.MenuLink>();
        fonctionLinks.Add(DWState.GetHomeRootLink(""));
        fonctionLinks.Add(DWState.GetCurrentNavMenuSectionLink(""));
        fonctionLinks.Add(DWMenuItems.GetMenuLink(dvMenu, ""));

        // Union drops links whose Text, URL and target all match, because anonymous types compare
        // by value. Order is home, section, menu, menu-item path, then file path.
        var links = fonctionLinks.Select(lnk => new { lnk.Text, lnk.URL, lnk.target }).Union(
                               MenuItemPath.Select(itm => new { itm, Link = DWMenuItems.GetMenuItemLink(dvMenu, itm, "", Request) }).Select(a => new { a.Link.Text, a.Link.URL, a.Link.target })).Union(
                               MenuFileItemPath.Select(itm => new { itm, Link = DWMenuItems.GetMenuFileItemLink(dvMenu, _dvMenuItem, itm, "", Request) }).Select(a => new { a.Link.Text, a.Link.URL, a.Link.target }));

        ctrlNavBar.DataSource = links;
        ctrlNavBar.DataBind();
        // The title comes from the last link that survives the Union, the deepest item shown.
        Page.Title = DWDisplay.BuildPageTitle(links.Last().Text);

        if (_dvMenuExeItem != null)
        {
            //Initial selection (Querystring ou Premier formatage)
            if (!IsPostBack)
            {
                // Only the first load parses the format from the query string; postbacks keep the
                // control's current value. Preview is always allowed, and the cube option only
                // when the OWC cookie flag is set.
                DWOutputFormatParseOptions options = DWOutputFormatParseOptions.IncludePreview;
                if (DWCookie.OWCCubeEnabled)
                {
                    options |= DWOutputFormatParseOptions.OWCCubeEnabled;
                }
                CtrlOutputFormat.OutputFormatInfo = DWOutputFormatInfo.Parse(DVQS.GetFormat(Request.QueryString), DVQS.GetOptions(Request.QueryString), _dvMenuExeItem, options);
            }


            DWOutputFormatInfo outputFormatInfo = CtrlOutputFormat.OutputFormatInfo;
            // Local export is disabled for HTML output, with a tooltip saying why.
            if (outputFormatInfo.FormatKeyword == "HTML")
            {
                butLocalExport.Enabled = false;
                butLocalExport.ToolTip = Resources.Resources.CannotExport;
            }
            else
            {
                butLocalExport.Enabled = true;
                butLocalExport.ToolTip = string.Empty;
            }


            // Uses the extension of RelPath in lower case. For ".xpt" output both buttons keep
            // their markup visibility.
            if (_dvFileItemOut == null || (".xpt" != Path.GetExtension(_dvFileItemOut.RelPath).ToLower()))
            {
                butCreateTask.Visible = Global.IsLicenceScheduledTasks && _dvMenu.CanCreateExportTask;
                butCreatePivot.Visible = DWState.DVUser.CanCreatePivot && IsPDataTableSupported(_dvMenuExeItem);
            }


            // Shows the saved state so run and abort buttons match it after every postback.
            ShowStatus();

            // The favorite action takes its URL from the internet shortcut text box.
            ctrlNavBar.OnFavoriteClientClick = "markPageAsFavoriteEx('" + txtShortCutInternet.ClientID + "');";
            ShowShortcut();
            ShowShortcutInternetOptions();

            string urlBase;
            NameValueCollection queryString = HttpUtility.ParseQueryString(string.Empty);
            // The internet shortcut honours the auto-run box. The page name is swapped for the
            // chosen radio value, and with the nav bar unticked Display.aspx becomes Display.ashx.
            // A chosen "Display.aspx" therefore yields .../Display.ashx?... .
            DWDisplay.BuildURLShortcut(ZalviRo.ZalviroUri.GetSchemeUserPaswordHostAndPort(Request), _dvMenu, _dvMenuItem, _dvFileItemOut, _dvMenuExeItem, ChkShorcutInternetAutoRun.Checked, DWShortcutMode.Standard, outputFormatInfo, ref queryString, out urlBase);
            urlBase = urlBase.Replace("ShowParameters.aspx", RadShortcutInternetOptions.SelectedValue);
            if (!ChkShorcutInternetShowNavbar.Checked)
            {
                urlBase = urlBase.Replace("Display.aspx", "Display.ashx");
            }
            txtShortCutInternet.Text = urlBase + DVQS.BuildQS(queryString);

            // These indexes depend on DdlShortcut's item order: 1 OData, 2 web query, 3 data
            // table, 4 REST, 5 the second mode built beside the web query, which shares its check.
            if (!IsWebQuerySupported(_dvMenuExeItem))
            {
                DdlShortcut.Items[2].Enabled = false;
                DdlShortcut.Items[5].Enabled = false;
            }
            else
            {
                DdlShortcut.Items[2].Enabled = true;
                string shortCutExcelWebQuery = DWDisplay.BuildURLShortcut(ZalviRo.ZalviroUri.GetSchemeUserPaswordHostAndPort(Request), _dvMenu, _dvMenuItem, _dvFileItemOut, _dvMenuExeItem, false, DWShortcutMode.WebQuery, outputFormatInfo);
                txtShortCutExcelWebQuery.Text = shortCutExcelWebQuery;
                DdlShortcut.Items[5].Enabled = true;
                string shortCutQlikView = DWDisplay.BuildURLShortcut(ZalviRo.ZalviroUri.GetSchemeUserPaswordHostAndPort(Request), _dvMenu, _dvMenuItem, _dvFileItemOut, _dvMenuExeItem, false, DWShortcutMode.QlikView, outputFormatInfo);
                txtShortCutQlikView.Text = shortCutQlikView;
            }

            if (!IsRESTWebQuerySupported(_dvMenuExeItem))
            {
                DdlShortcut.Items[4].Enabled = false;
            }
            else
            {
                DdlShortcut.Items[4].Enabled = true;
                string shortCutRESTWebQuery = DWDisplay.BuildURLShortcut(ZalviRo.ZalviroUri.GetSchemeUserPaswordHostAndPort(Request), _dvMenu, _dvMenuItem, _dvFileItemOut, _dvMenuExeItem, false, DWShortcutMode.REST, outputFormatInfo);
                txtShortCutRESTWebQuery.Text = shortCutRESTWebQuery;
            }

            if (!IsGDataTableSupported(_dvMenuExeItem))
            {
                DdlShortcut.Items[3].Enabled = false;
            }
            else
            {
                DdlShortcut.Items[3].Enabled = true;
                string shortCutGDataTable = DWDisplay.BuildURLShortcut(ZalviRo.ZalviroUri.GetSchemeUserPaswordHostAndPort(Request), _dvMenu, _dvMenuItem, _dvFileItemOut, _dvMenuExeItem, false, DWShortcutMode.GoogleDataTable, outputFormatInfo);
                txtShortCutGDataTable.Text = shortCutGDataTable;
            }

            // Computed at most once per page lifetime; later calls return the ViewState copy.
            UpdateODataInfo();

            if (oDataInfo == null || !oDataInfo.Enabled)
            {
                // No info, or info with Enabled false, hides the OData choice.
                DdlShortcut.Items[1].Enabled = false;
            }
            else
            {
                DdlShortcut.Items[1].Enabled = true;
                if (!string.IsNullOrWhiteSpace(oDataInfo.ODataUrl))
                {
                    txtShortCutOData.Text = oDataInfo.ODataUrl;

                    NameValueCollection queryStringParametersValues = DWDisplay.BuildQueryStringForParametersValues(_dvMenuExeItem);
                    // Parameter values are appended only when there are any, so a parameterless
                    // item gets the bare OData URL.
                    if (queryStringParametersValues.Count > 0)
                    {
                        txtShortCutOData.Text = txtShortCutOData.Text + "?" + queryStringParametersValues.ToString();
                    }

                    // Cache modes 0, 1 and 2 pick the label; any other value leaves labODataInfo
                    // as it was.
                    switch (oDataInfo.CacheMode)
                    {
                        case 0:  // no cache
                        {
                            labODataInfo.Text = Resources.Menus.Share_OData_NoCache;
                            break;
                        }
                        case 1:  // with cache which will expire
                        {
                            // CacheDelayUnit indexes this array: 0 minutes, 1 hours, 2 days. Delay
                            // 30 with unit 1 formats 30 with the hours text, plus the global or
                            // per-user text.
                            string[] labels = new string[] {Resources.Menus.Share_OData_CacheUnit_Minutes, Resources.Menus.Share_OData_CacheUnit_Hours, Resources.Menus.Share_OData_CacheUnit_Days };
                            labODataInfo.Text = string.Format(Resources.Menus.Share_OData_CacheDelay, oDataInfo.CacheDelay, labels[oDataInfo.CacheDelayUnit], ((oDataInfo.GlobalCache) ? Resources.Menus.Share_OData_CacheGlobal : Resources.Menus.Share_OData_CacheUser));
                            break;
                        }
                        case 2:  // with cache which never expires
                        {
                            labODataInfo.Text = Resources.Menus.Share_OData_CacheNoExpiration;
                            break;
                        }
                    }
                }
            }


            if (!IsPostBack)
            {
                // Absent or "0" leaves the page idle. "1" resets the run here before polling. "2",
                // sent by Run, was already reset and just starts polling.
                string execValue = DVQS.GetExec(Request.QueryString);
                if (execValue != null)
                {
                    if (execValue != "0")
                    {
                        if (execValue == "1")
                        {
                            DWAsyncProcess.Reset(DWState.DVUser, Request.QueryString);
                        }
                        timerStatus.Enabled = true;
                        ShowStatus(PageState.Running);
                    }
                }
            }
        }
    }

    private void ShowStatus(PageState state)
    {
        // Running hides the run and export buttons, shows abort and keeps the poll timer on; idle
        // does the reverse.
        bool running = (state == PageState.Running);
        butRunOutput.Visible = !running;
        butLocalExport.Visible = !running;
        butAbortOutput.Visible = running;
        timerStatus.Enabled = running;
    }

    private void ShowStatus()
    {
        ShowStatus(State);
    }

    #endregion


    #region Control events

    protected void LocalExport_Click(object sender, EventArgs e)
    {
        NameValueCollection queryString = HttpUtility.ParseQueryString(string.Empty);
        // The save-output flag travels in the redirect URL, and TimerStatus_Tick reads it back
        // from Request.QueryString when the run finishes.
        DVQS.SetSaveOutput(queryString, true);
        Run(sender, queryString);
    }

    protected void CreateTask_Click(object sender, EventArgs e)
    {
        ////------------------- Get Content Here then Transfer to appropriate page
        DWState.NavMenuState = DVNavMenuState.Planify;
        NameValueCollection queryString = HttpUtility.ParseQueryString(string.Empty);

        string urlBase;
        BuildURLShortcut(DWShortcutMode.Standard, CtrlOutputFormat.OutputFormatInfo, ref queryString, out urlBase);

        if (_dvMenuExeItem != null)
        {
            // The runnable item is stored under "taskkey" so the task page can pick it up after
            // the redirect.
            DWState.SetMenuExeItem(Context, "taskkey", _dvMenuExeItem);

            string redirectURL = "~/Tasks/ExportTask.aspx" + DVQS.BuildQS(queryString);
            // The true argument ends this response at once.
            Response.Redirect(redirectURL, true);
        }
    }

    protected void CreatePivot_Click(object sender, EventArgs e)
    {
        DWState.NavMenuState = DVNavMenuState.Create;
        NameValueCollection queryString = HttpUtility.ParseQueryString(string.Empty);

        string urlBase;
        // Pivot links are built without an output format.
        BuildURLShortcut(DWShortcutMode.PivotDataTable, null, ref queryString, out urlBase);

        string redirectURL = "~/Create/PivotTable.aspx" + DVQS.BuildQS(queryString);
        Response.Redirect(redirectURL, true);
    }


    protected void Run_Click(object sender, EventArgs e)
    {
        System.Diagnostics.Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     DVWEB_Menus_ShowParameters::Run_Click()");
        NameValueCollection queryString = HttpUtility.ParseQueryString(string.Empty);
        // Passes the button as sender, so Run validates the parameters first.
        Run(sender, queryString);
    }

    protected void Abort_Click(object sender, EventArgs e)
    {
        // The cancelling text is shown only if a run is believed active, but cancel is always sent
        // for the current query string.
        if (State != PageState.Idle)
        {
            labStatus.Text = Resources.Resources.Status_Cancelling;
            labError.Text = "";
        }

        DWAsyncProcess.Cancel(DWState.DVUser, Request.QueryString);
    }

    protected void TimerStatus_Tick(object sender, EventArgs e)
    {
        // Polling slows by one second per tick until the interval reaches 5000 ms: 1000 becomes
        // 2000, 3000, 4000, 5000, then stays.
        if (timerStatus.Interval < 5000)
        {
            timerStatus.Interval += 1000;
        }

        DVUser dvUser = DWState.DVUser;
        NameValueCollection queryString = Request.QueryString;
        DVAsyncStatus status = DWAsyncProcess.Status(dvUser, queryString);
        System.Diagnostics.Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     TimerStatus_Tick - Interval = " + timerStatus.Interval.ToString() + "; status = " + status.ToString());

        labStatus.Text = "";
        labError.Text = "";

        switch (status)
        {
            case DVAsyncStatus.Running:
                labStatus.Text = Resources.Resources.Status_Running;
                State = PageState.Running;
                break;
            case DVAsyncStatus.Finished:
                // Only the first Finished tick while Running acts; State turns Idle, so later
                // ticks for the same run do nothing.
                if (State == PageState.Running)
                {
                    State = PageState.Idle;

                    if (DVQS.GetSaveOutput(Request.QueryString))
                    {
                        // The session flag arms TimerDownload_Tick, which redirects to the
                        // download once.
                        Session["DVFileToDownload"] = true;
                        timerDownload.Enabled = true;
                    }
                    else
                    {
                        // Display.aspx gets the same query string, so it shows this same run's
                        // result.
                        Response.Redirect("Display.aspx" + DVQS.BuildQS(Request.QueryString));
                    }
                }
                break;
            case DVAsyncStatus.Cancelling:
                labStatus.Text = Resources.Resources.Status_Cancelling;
                State = PageState.Running;
                break;
            case DVAsyncStatus.Cancelled:
                labStatus.Text = Resources.Resources.Status_Cancelled;
                State = PageState.Idle;
                break;
            case DVAsyncStatus.Unknown:
                // With no known status the run is started or awaited in Display mode; a failed
                // start throws rather than showing a label.
                DVAsyncResult result = DWAsyncProcess.BeginOrWait(Context, null, DWState.DVUser, Request.QueryString, DWAsyncProcessMode.Display);
                if (result.Status == DVAsyncStatus.Error)
                    throw result.Error;
                labStatus.Text = Resources.Resources.Status_Running;
                State = PageState.Running;
                break;
            case DVAsyncStatus.Error:
                // HTML-encoded like the other error text shown in labError.
                labError.Text = HttpUtility.HtmlEncode(DWAsyncProcess.Error(dvUser, queryString).Message);
                State = PageState.Idle;
                break;
        }

        // Applies the new State; Idle turns the poll timer off, so polling stops after Finished,
        // Cancelled or Error.
        ShowStatus();
    }

    protected void TimerDownload_Tick(object sender, EventArgs e)
    {
        // The flag is cleared before redirecting, so the download is requested once; the next tick
        // without the flag turns the timer off.
        if (Session["DVFileToDownload"] != null)
        {
            Session["DVFileToDownload"] = null;
            Response.Redirect("Download.ashx" + DVQS.BuildQS(Request.QueryString));
        }
        else
        {
            timerDownload.Enabled = false;
        }
    }
    #endregion


    #region Private properties and methods

    /*
     * MenuID
     * MenuItemID
     * MenuItemType
     * FileItem
     */
    protected string MenuID
    {
        get
        {
            // Each of these properties reads the current query string on every access, so the
            // values always follow the request URL.
            String menuAlias = DVQS.GetMenuAlias(Request.QueryString);
            return menuAlias;
        }
    }
    protected string MenuItemID
    {
        get
        {
            String menuItemID = DVQS.GetMenuItemId(Request.QueryString);
            return menuItemID;
        }
    }
    protected string MenuItemType
    {
        get
        {
            String menuItemType = DVQS.GetItemType(Request.QueryString);
            return menuItemType;
        }
    }
    protected string MenuItemName
    {
        get
        {
            String menuItemName = DVQS.GetItemName(Request.QueryString);
            return menuItemName;
        }
    }
    protected string FileItemID
    {
        get
        {
            String fileItem = DVQS.GetRelativePath(Request.QueryString);
            return fileItem;
        }
    }
    protected string FileItemType
    {
        get
        {
            String fileItemType = DVQS.GetType(Request.QueryString);
            return fileItemType;
        }
    }
    protected List<DVMenuItem> MenuItemPath
    {
        get
        {
            String menuAlias = MenuID;
            String menuItemID = MenuItemID;
            // MenuItemID must be a whole number; long.Parse throws for null or any other text.
            long id = long.Parse(menuItemID);
            DVMenu dv = DWState.DVUser.GetMenu(menuAlias);
            return dv.GetMenuItemPath(id, FileItemID);
        }
    }
    protected List<DVFileItem> MenuFileItemPath
    {
        get
        {
            String menuAlias = MenuID;
            String menuItemID = MenuItemID;
            long id = long.Parse(menuItemID);
            DVMenu dv = DWState.DVUser.GetMenu(menuAlias);
            DVMenuItem dviCur = dv.GetMenuItem(id, FileItemID);
            // Only shared-folder items have a file path; any other item yields an empty list,
            // which adds nothing to the breadcrumb.
            if (dviCur is DVMenuSharedFolderItem)
            {
                DVMenuSharedFolderItem dvisf = (DVMenuSharedFolderItem)dviCur;
                string fileItemID = FileItemID;
                if (dvisf.IsGroupSharedFolder)
                    fileItemID = DVMenuSharedFolderItem.PathRemoveComponent(FileItemID);
                return dvisf.GetMenuItemPath(fileItemID, MenuItemType, MenuItemName, DWState.DVUser);
            }
            return new List<DVFileItem>();
        }
    }

    private bool CanWebQueryOrAtomFeedBeSupported(DVMenuExeItem dvMenuExeItem)
    {
        // Checks the exact type with GetType, so a subclass of these types does not match. Query
        // items always pass, and report items only when their node type is Report.
        if (dvMenuExeItem.GetType() == typeof(DVMenuQueryItem))
            return true;
        else if (dvMenuExeItem.GetType() == typeof(DVMenuReportItem))
        {
            DWMenuItems.NodeType nodeType = DWMenuItems.GetNodeType(dvMenuExeItem);
            if (nodeType == DWMenuItems.NodeType.Report)
                return true;
        }
        return false;
    }
    private bool CanGDataTableOrPDataTableBeSupported(DVMenuExeItem dvMenuExeItem)
    {
        // Exact type match for query, cube and pivot items.
        if (dvMenuExeItem.GetType() == typeof(DVMenuQueryItem) || dvMenuExeItem.GetType() == typeof(DVMenuCubeItem) || dvMenuExeItem.GetType() == typeof(DVMenuPivotItem))
            return true;
        return false;
    }

    private bool IsWebQuerySupported(DVMenuExeItem dvMenuExeItem)
    {
        if (!CanWebQueryOrAtomFeedBeSupported(dvMenuExeItem))
            return false;
        // Needs both a suitable item type and the format in the item's list, matched
        // case-insensitively in the current culture.
        return dvMenuExeItem.Formats.Contains(DVOutputFormatInfo.WebQuery, StringComparer.CurrentCultureIgnoreCase);
    }
    private bool IsGDataTableSupported(DVMenuExeItem dvMenuExeItem)
    {
        if (!CanGDataTableOrPDataTableBeSupported(dvMenuExeItem))
            return false;
        return dvMenuExeItem.Formats.Contains(DVOutputFormatInfo.GoogleDataTable, StringComparer.CurrentCultureIgnoreCase);
    }
    private bool IsPDataTableSupported(DVMenuExeItem dvMenuExeItem)
    {
        if (!CanGDataTableOrPDataTableBeSupported(dvMenuExeItem))
            return false;
        return dvMenuExeItem.Formats.Contains(DVOutputFormatInfo.PivotDataTable, StringComparer.CurrentCultureIgnoreCase);
    }
    private bool IsRESTWebQuerySupported(DVMenuExeItem dvMenuExeItem)
    {
        // Only plain query items can offer REST, and then only if REST is in their formats.
        if (dvMenuExeItem.GetType() != typeof(DVMenuQueryItem))
            return false;
        return dvMenuExeItem.Formats.Contains(DVOutputFormatInfo.REST, StringComparer.CurrentCultureIgnoreCase);
    }
    private bool IsAtomFeedSupported(DVMenuExeItem dvMenuExeItem)
    {
        if (!CanWebQueryOrAtomFeedBeSupported(dvMenuExeItem))
            return false;
        // Same type rule as web query, then checks for the Atom format.
        return dvMenuExeItem.Formats.Contains(DVOutputFormatInfo.Atom, StringComparer.CurrentCultureIgnoreCase);
    }
    private bool IsXMLQuerySupported(DVMenuExeItem dvMenuExeItem)
    {
        // True for exact query items only, whatever their formats.
        return (dvMenuExeItem.GetType() == typeof(DVMenuQueryItem));
    }

    private ODataInfo UpdateODataInfo()
    {
        System.Diagnostics.Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     IN UpdateODataInfo()");
        if (oDataInfo == null)
        {
            // NullODataInfo is stored rather than null, so these rejected cases are not tested
            // again on later postbacks. No OData licence or no shared-folder item means no OData.
            if (!Global.IsLicenceOData || (_dvMenuSharedFolderItem == null))
            {
                oDataInfo = ODataInfo.NullODataInfo;
            }
            else if (".wfv" != _dvFileItem.Extension)
            {
                oDataInfo = ODataInfo.NullODataInfo;
            }
            else
            {
                DVUser dvUser = DWState.DVUser;
                string wfvHax = DWCookie.PWD;
                // Fetched with the DWCookie.PWD value and the item's type and query name; the
                // result is stored in ViewState.
                oDataInfo = DVBLL.DVOData.GetWFVItemODataInfos(Context, dvUser, wfvHax, _dvMenuSharedFolderItem, _dvFileItem, _dvMenuExeItem.D7VEMItemType, _dvMenuExeItem.QueryName);
            }
        }
        System.Diagnostics.Trace.WriteLine("*********** Zalviro.WebPortal     " + DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     OUT UpdateODataInfo()");
        return oDataInfo;
    }

    private void ShowShortcut()
    {
        Control control;
        foreach(ListItem item in DdlShortcut.Items)
        {
            // Each dropdown value is the ID of a panel inside UpdatePanelShareLink. Only the
            // selected one is shown, and values with no matching control are skipped.
            control = UpdatePanelShareLink.FindControl(item.Value);
            if (control != null)
                control.Visible = (item.Value == DdlShortcut.SelectedValue);
        }
    }

    private void ShowShortcutInternetOptions()
    {
        // Index 0 shows only the auto-run box and index 1 only the nav-bar box; any other index
        // hides both.
        ChkShorcutInternetAutoRun.Visible = (RadShortcutInternetOptions.SelectedIndex == 0);
        ChkShorcutInternetShowNavbar.Visible = (RadShortcutInternetOptions.SelectedIndex == 1);
    }

    #endregion
}
