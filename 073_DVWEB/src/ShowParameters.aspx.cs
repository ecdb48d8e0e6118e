/*
 * Serves the page where a user fills in parameters for an executable menu item, runs it as a
 * background process, and gets share links for it. Page_PreInit, InitializeCulture and OnInit
 * prepare theme, culture and event wiring. Page_Load then resolves the menu objects from the query
 * string into the private fields, which every later handler reads. Run sends the browser back to
 * this page with an exec flag, OnPreRender starts the status timer, and TimerStatus_Tick starts
 * and polls the process, then redirects to display or download. A static GUID-to-StateBag cache
 * lets the static web method read per-page values.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Resources;

using Newtonsoft.Json;
using ZalviRo.Web;
using ZalviRo;
using ZalviRo.Core.Collections.Generic;

using DVBLL;
using DVWEB;
using DVBLL.OData;

public partial class DVWEB_Menus_ShowParameters : Page
{
    /// <summary>
    /// The dictionary stored under this key is keyed by the long URL and holds its short URL, as
    /// GenerateShortUrl uses it.
    /// </summary>
    private const string ShortUrlToLongUrlMapKey = "ShortUrlToLongUrlMap";
    /// <summary>
    /// OnPreRender writes the shortcut dropdown's selected value under this key in the cached
    /// StateBag, and GenerateShortUrlWebMethod reads it to decide whether to create a short URL.
    /// </summary>
    private const string DdlShortcutValueKey = "DdlShortcutValue";
         
    /// <summary>
    /// None of these fields survive a postback. GetMenuItem refills them in every Page_Load, and
    /// later event handlers and OnPreRender depend on that.
    /// </summary>
    private DVMenu _dvMenu;
    private DVMenuSharedFolderItem _dvMenuSharedFolderItem;
    private DVMenuItem _dvMenuItem;
    private DVFileItem _dvFileItem;
    /// <summary>
    /// _dvFileItemOut drives shortcut building and the task and pivot checks, while _dvFileItem
    /// drives the Display redirect and the OData lookup.
    /// </summary>
    private DVFileItem _dvFileItemOut;
    private DVMenuExeItem _dvMenuExeItem;

    protected enum PageState { Idle, Running }
    /// <summary>
    /// Kept in ViewState so the running or idle state survives timer postbacks; an unset value
    /// reads as Idle.
    /// </summary>
    protected PageState State
    {
        get { return (PageState)(ViewState["PageState"] ?? PageState.Idle); }
        set { ViewState["PageState"] = value; }
    }

    /// <summary>
    /// Static, so one instance is shared by every request and user of this page type. It maps the
    /// GUID created on first load to that page's StateBag, so static code such as the web method
    /// can reach it.
    /// </summary>
    private static SynchronizedCache<string, CacheValueWithOneProperty<string, StateBag>> _cacheGuidToViewState = new SynchronizedCache<string, CacheValueWithOneProperty<string, StateBag>>();

    /// <summary>
    /// Returns null when the GUID has no entry in the cache.
    /// </summary>
    private static StateBag GetViewState(string guid)
    {
        var cache_value = _cacheGuidToViewState.Lookup(guid);
        return (cache_value != null) ? cache_value.Property : null;
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        // Disables response caching so each visit shows current parameters and status.
        Response.Cache.SetCacheability(HttpCacheability.NoCache);

        if (IsPostBack)
        {
            DVWEB.Global.ManageNewSession(Session, Response);
        }
        else
        {
            // Only the StateBag object of the first, non-postback request is cached. Postbacks
            // build a fresh ViewState, so the cached bag acts as a side store. It is found again
            // through the GUID kept in LabelPageGUID, whose text carries over postbacks in the
            // label's view state.
            var mapGuidToViewState = new CacheValueWithOneProperty<string, StateBag>(60, 30) { Property = this.ViewState };
            
            var guid = Guid.NewGuid().ToString();
            _cacheGuidToViewState.Set(guid, mapGuidToViewState);
            LabelPageGUID.Text = guid.ToString();
        }

        // Must run on every request, postbacks included, because the menu fields are not
        // persisted.
        GetMenuItem(out _dvMenu, out _dvMenuSharedFolderItem, out _dvMenuItem, out _dvFileItem, out _dvFileItemOut, out _dvMenuExeItem);

        if (!IsPostBack)
        {
            // Access is logged only on a first load whose exec value is neither "1" nor "2". It is
            // not logged when the page is reloaded to run the item, for example after Run sets
            // exec to "2".
            if ((_dvMenuExeItem != null) && (DVQS.GetExec(Request.QueryString) != "1") && (DVQS.GetExec(Request.QueryString) != "2"))
            {
                string Key = null;
                var TITypePath = _dvMenuExeItem.ItemPath;
                var TITypeName = _dvMenuExeItem.Text;

                // A report whose output file has the .xpt extension (any case) is logged as
                // "Pivot"; every other item uses the descriptive type name.
                if ((_dvMenuExeItem.SECHLPSXItemType == SECHLPSXMenuItemType.Report) && (_dvFileItemOut != null) && (_dvFileItemOut.Extension != null) && (_dvFileItemOut.Extension.ToLower() == ".xpt"))
                {
                    Key = "Pivot";
                }
                else
                {
                    Key = DVWEB.DWMenuItems.GetDescItemType(_dvMenuExeItem.SECHLPSXItemType, false);
                }

                // When no description exists for the item type, Key stays null and no access
                // record is sent.
                if (Key != null)
                {
                    DVLeo.SendLeoMenuItemAccess(new DVLeoItemAccessParam()
                    {
                        Time = DateTime.Now,
                        User = DVWEB.DWState.DVUser.User,
                        IP = DVBLL.DVBLL_Global.DVWEBGlobalPropertiesForDVBLL.Global_ReverseProxyHelper.GetUserHostAddress(Context.Request),
                        CnxID = DVWEB.DWState.LeoCnxID,
                        MenuID = MenuID,
                        MenuItemID = MenuItemID,
                        MenuItemPath = TITypePath,
                        MenuItemName = TITypeName,
                        MenuItemType = Key,
                        Url = Context.Request.Url.OriginalString
                    });
                }
            }
        }

        // A plain .xpt file with no executable item has no parameters to show, so the request is
        // forwarded to Display.aspx with the same query string. This comparison is case-sensitive,
        // unlike the one above.
        if (_dvMenuExeItem == null && _dvFileItem != null && ".xpt" == _dvFileItem.Extension)
        {
            Response.Redirect("Display.aspx?" + Request.QueryString.ToString());
            return;
        }
    }
    protected override void InitializeCulture()
    {
        // Set the page culture and UI culture
        DWWebInfo.InitializeCulture();
        base.InitializeCulture();
    }
    /// <summary>
    /// Subscribing here lets ParamsControl pull this page's ViewState through its event. The
    /// download timer starts disabled on every request and only TimerStatus_Tick turns it on.
    /// </summary>
    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        ParamsControl.StateBagEvent += new StateBagEventHandler(ParamControl_StateBagEvent);
        timerDownload.Enabled = false;
    }
    /// <summary>
    /// The theme can only be assigned during PreInit. The navigation state is reset to Browse on
    /// first load only.
    /// </summary>
    protected void Page_PreInit(object sender, EventArgs e)
    {
        Page.Theme = DVWEB.DWCookie.Theme;

        if (IsPostBack)
        {
            return;
        }

        DVWEB.DWState.NavMenuState = DVNavMenuState.Browse;
    }

    public StateBag WorkingState { get { return ViewState; } }
    /// <summary>
    /// Answers ParamsControl's request for a state store by handing back the page's ViewState.
    /// </summary>
    public StateBag ParamControl_StateBagEvent(object sender, EventArgs e)
    {
        return WorkingState;
    }

    private DVMenu CurMenu
    {
        get
        {
            var menuAlias = DVQS.GetMenuAlias(Request.QueryString);
            return DVWEB.DWState.DVUser.GetMenu(menuAlias);
        }
    }
    /// <summary>
    /// Resolves the menu, folder, item, file and executable item for this request. The executable
    /// item kept in DWState from a previous request is reused unless none exists or this is a first
    /// load whose query string carries end-user parameters. In those cases everything is rebuilt
    /// from the query string and the new item is stored. Any exception is shown, HTML-encoded, in
    /// labError. The out parameters keep whatever was assigned before the failure, starting from
    /// null.
    /// </summary>
    protected void GetMenuItem(out DVMenu dvMenu, out DVMenuSharedFolderItem dvMenuSharedFolderItem, out DVMenuItem dvMenuItem, out DVFileItem dvFileItem, out DVFileItem dvFileItemOut, out DVMenuExeItem dvMenuExeItem)
    {
        dvMenu = null;
        dvMenuSharedFolderItem = null;
        dvMenuItem = null;
        dvFileItem = null;
        dvFileItemOut = null;
        dvMenuExeItem = null;

        var dvUser = DVWEB.DWState.DVUser;

        DVMenuItem dvMenuExeItemTmp = null;

        try
        {
            var bFichier = false;
            var dvMenuExeItemPrevious = DVWEB.DWState.GetMenuExeItem(this.Context);

            // Reusing the stored executable item keeps the parameter values the user entered
            // across postbacks. A fresh link carrying its own parameters replaces it.
            if ((dvMenuExeItemPrevious == null) || (DVQS.ContainsEndUserParameters(Request.QueryString) && !IsPostBack))
            {
                DVWEB.DWDisplay.GetMenuItemFromQS(dvUser, dvUser.DVMenus, Request.QueryString, bFichier, ref dvMenu, ref dvMenuSharedFolderItem, ref dvMenuItem, ref dvFileItem, ref dvFileItemOut, ref dvMenuExeItemTmp);
                FileItem = dvFileItemOut;
                // A null item passes this cast. An item of another type throws, and the exception
                // is reported through labError.
                dvMenuExeItem = (DVMenuExeItem)dvMenuExeItemTmp;
                DVWEB.DWState.SetMenuExeItem(this.Context, dvMenuExeItem);
            }
            else
            {
                // The other objects are still resolved from the individual query-string parts, but
                // the executable item comes from the stored one.
                DVWEB.DWDisplay.GetMenuItem(dvUser, dvUser.DVMenus, MenuID, MenuItemID, FileItemID, FileItemType, MenuItemType, MenuItemName, bFichier, ref dvMenu, ref dvMenuSharedFolderItem, ref dvMenuItem, ref dvFileItem, ref dvFileItemOut, ref dvMenuExeItemTmp);
                FileItem = dvFileItemOut;
                dvMenuExeItem = dvMenuExeItemPrevious;
            }

            DWState.MenuAlias = dvMenu.Alias;
        }
        catch (Exception ex)
        {
            labError.Text = HttpUtility.HtmlEncode(ex.Message);
        }
    }

    /// <summary>
    /// Fills queryString with the parameters of the current menu objects and returns the page
    /// address in urlBase. Auto-run is always off here.
    /// </summary>
    protected void BuildURLShortcut(DWShortcutMode shortcutMode, DWOutputFormatInfo outputFormatInfo, ref NameValueCollection queryString, out string urlBase)
    {
        DVWEB.DWDisplay.BuildURLShortcut(Request.GetSchemeUserPasswordHostAndPort(), _dvMenu, _dvMenuItem, _dvFileItemOut, _dvMenuExeItem, false, shortcutMode, outputFormatInfo, ref queryString, out urlBase);
    }

    /// <summary>
    /// Starts an execution indirectly. It builds the run URL, resets the background process, sets
    /// exec to "2" and sends the browser there. On that reload OnPreRender sees exec "2" and
    /// enables the status timer without a second reset. The first tick then finds the process Idle
    /// and calls BeginOrWait.
    /// </summary>
    protected void Run(object sender, NameValueCollection queryString)
    {
        string urlBase;
        BuildURLShortcut(DWShortcutMode.Standard, CtrlOutputFormat.OutputFormatInfo, ref queryString, out urlBase);

        // Validation is skipped only when the page itself is the sender. The button handlers pass
        // the button, so their input is always validated.
        if (!ReferenceEquals(sender, this) && !ParamsControl.PageValidate(_dvMenuExeItem))
        {
            return;
        }

        DWAsyncProcess.Reset(DVWEB.DWState.DVUser, queryString);
        DVQS.SetExec(queryString, "2");
        
        var outputUrl = urlBase + DVQS.BuildQS(queryString);
        // Serializing with JSON turns the URL into a quoted, escaped script string.
        // location.replace swaps the current history entry instead of adding one.
        ScriptManager.RegisterClientScriptBlock(this, GetType(), "relocate", "window.location.replace(" + JsonConvert.SerializeObject(outputUrl) + ");", true);
    }

    /// <summary>
    /// Creates and stores an empty dictionary on first use, so callers always get a live map bound
    /// to that StateBag.
    /// </summary>
    private static Dictionary<string, string> GetPageLongUrlToShortUrlMap(StateBag viewState)
    {
        var map = (viewState[ShortUrlToLongUrlMapKey] as Dictionary<string, string>);
        if (map == null)
        {
            map = new Dictionary<string, string>();
            viewState[ShortUrlToLongUrlMapKey] = map;
        }
        return map;
    }
    private Dictionary<string, string> GetPageLongUrlToShortUrlMap()
    {
        return GetPageLongUrlToShortUrlMap(ViewState);
    }

    /// <summary>
    /// Returns an empty string when no StateBag is supplied. Otherwise it checks the per-page map
    /// first, then the global temporary cache, and creates a new short URL only when both miss. The
    /// result is remembered in the page map, so a second request for the same URL in that StateBag
    /// skips the global cache.
    /// </summary>
    private static string GenerateShortUrl(string url, StateBag viewState = null)
    {
        Dictionary<string,string> mapUrlToShortUrl;
        if (viewState != null)
        {
            mapUrlToShortUrl = GetPageLongUrlToShortUrlMap(viewState);
        }
        else
        {
            return string.Empty;
        }
        
        string shortUrl = mapUrlToShortUrl.Lookup(url, false);
        if (shortUrl == null)
        {
            shortUrl = Global.TempShortUrlCache.LookupShortUrl(url);
            if (shortUrl == null)
            {
                shortUrl = Global.TempShortUrlCache.CreateShortUrl(url);
            }
            mapUrlToShortUrl[url] = shortUrl;
        }
        return shortUrl;
    }    

    [WebMethod]
    public static string GenerateShortUrlWebMethod(string url, string viewStateGUID)
    {
        var viewState = GetViewState(viewStateGUID);
        if (viewState != null && viewState[DdlShortcutValueKey] as string == "ShortCutExcelWebQuery")
        {
            return GenerateShortUrl(url, viewState);
        }
        else
        {
            return string.Empty;
        }
    }


    /// <summary>
    /// Builds the navigation bar and title first. When an executable item exists, it then sets up
    /// the output format, buttons, status, every share-link variant and OData details. Last, it
    /// records the dropdown value for the web method and, on first load, starts polling when exec
    /// asks for it.
    /// </summary>
    protected override void OnPreRender(EventArgs e)
    {
        base.OnPreRender(e);

        DVWEB.DWState.NavMenuState = DVNavMenuState.Browse;

        var menuID = MenuID;
        var relPath = MenuItemID;
        var curMenu = DVWEB.DWState.DVUser.GetMenu(menuID);

        // The three fixed links are projected to anonymous objects so Union compares them by
        // value. Entries equal in Text, URL and target appear only once.
        var navElements = (new DWMenuItems.MenuLink[] {
            DVWEB.DWState.GetHomeRootLink(""),
            DVWEB.DWState.GetCurrentNavMenuSectionLink(""),
            DVWEB.DWMenuItems.GetMenuLink(curMenu, "")
        }).Select(lnk => new { Text = lnk.Text, URL = lnk.URL, target = lnk.target });
         
        // Links for menu items take their text from the item itself, and links for file items take
        // it from the generated link. nav is a deferred query, so DataBind and Last each enumerate
        // it and re-run the path getters.
        var nav = navElements
            .Union(
                this.MenuItemPath.Select(itm => new { itm, lnk = DVWEB.DWMenuItems.GetMenuItemLink(curMenu, itm, "", Request) })
                .Select(a => new { Text = a.itm.Text, URL = a.lnk.URL, target = a.lnk.target }))
            .Union(
                this.MenuFileItemPath.Select(itm => new { itm, lnk = DVWEB.DWMenuItems.GetMenuFileItemLink(curMenu, _dvMenuItem, itm, "", Request) })
                .Select(a => new { Text = a.lnk.Text, URL = a.lnk.URL, target = a.lnk.target }));   

        ctrlNavBar.DataSource = nav;
        ctrlNavBar.DataBind();
        // The title uses the deepest element of the path.
        Page.Title = DWDisplay.BuildPageTitle(nav.Last().Text);               

        if (_dvMenuExeItem != null)
        {
            if (!IsPostBack)
            {
                const bool includeFormatInfoPreview = true;
                // The constant makes IncludePreview always part of the options; the cube flag is
                // added from the user's cookie.
                var outputFormatParseOptions = includeFormatInfoPreview ? DWOutputFormatParseOptions.IncludePreview : DWOutputFormatParseOptions.None;
                if (DWCookie.OWCCubeEnabled)
                {
                    outputFormatParseOptions |= DWOutputFormatParseOptions.OWCCubeEnabled;
                }

                // Parsed from the query string only on first load. On postbacks CtrlOutputFormat
                // keeps the user's current choice.
                var outputFormatInfo = DVWEB.DWOutputFormatInfo.Parse(DVQS.GetFormat(Request.QueryString), DVQS.GetOptions(Request.QueryString), _dvMenuExeItem, outputFormatParseOptions);
                CtrlOutputFormat.OutputFormatInfo = outputFormatInfo;
            }
            var formatInfo = CtrlOutputFormat.OutputFormatInfo;

            // The HTML format cannot be exported locally, so the button is disabled with an
            // explanatory tooltip.
            if (formatInfo.FormatKeyword == "HTML")
            {
                butLocalExport.Enabled = false;
                butLocalExport.ToolTip = Resources.Resources.CannotExport;
            }
            else
            {
                butLocalExport.Enabled = true;
                butLocalExport.ToolTip = string.Empty;
            }

            // Visibility of the task and pivot buttons is set only when the output file is missing
            // or not .xpt. Otherwise they keep their markup settings.
            if ((_dvFileItemOut == null) || ((_dvFileItemOut != null) && (".xpt" != Path.GetExtension(_dvFileItemOut.RelPath).ToLower())))
            {
                butCreateTask.Visible = Global.IsLicenceScheduledTasks && _dvMenu.CanCreateExportTask;
                butCreatePivot.Visible = DVWEB.DWState.DVUser.CanCreatePivot && IsPDataTableSupported(_dvMenuExeItem);
            }

            ShowStatus();
            ctrlNavBar.OnFavoriteClientClick = "markPageAsFavoriteEx('" + txtShortCutInternet.ClientID + "');";
            ShowShortcut();
            ShowShortcutInternetOptions();
            string outputUrl;
            var queryString = HttpUtility.ParseQueryString("");

            // The internet shortcut honours the auto-run checkbox. The page name is then replaced
            // by the selected radio value. If that value were Display.aspx and the navbar box
            // unchecked, the link would end up pointing at Display.ashx.
            DVWEB.DWDisplay.BuildURLShortcut(Request.GetSchemeUserPasswordHostAndPort(), _dvMenu, _dvMenuItem, _dvFileItemOut, _dvMenuExeItem, ChkShorcutInternetAutoRun.Checked, DWShortcutMode.Standard, formatInfo, ref queryString, out outputUrl);
            outputUrl = outputUrl.Replace("ShowParameters.aspx", RadShortcutInternetOptions.SelectedValue);
            if (!ChkShorcutInternetShowNavbar.Checked)
                outputUrl = outputUrl.Replace("Display.aspx", "Display.ashx");
            txtShortCutInternet.Text = outputUrl + DVQS.BuildQS(queryString);

            // The dropdown needs at least six items. Indexes 2 and 5 follow web-query support, 4
            // REST support, 3 data-table support and 1 OData, while index 0 is never disabled
            // here.
            if (IsWebQuerySupported(_dvMenuExeItem) == false)
            {
                DdlShortcut.Items[2].Enabled = false;
                DdlShortcut.Items[5].Enabled = false;
            }
            else
            {
                DdlShortcut.Items[2].Enabled = true;
                var url = DWDisplay.BuildURLShortcut(Request.GetSchemeUserPasswordHostAndPort(), _dvMenu, _dvMenuItem, _dvFileItemOut, _dvMenuExeItem, false, DWShortcutMode.WebQuery, formatInfo);
                txtShortCutExcelWebQuery.Text = url;
                // The short URL is generated server-side only while the web-query option is
                // selected, and is coloured green.
                if (DdlShortcut?.SelectedValue == "ShortCutExcelWebQuery")
                {
                    txtShortUrlExcelWebQuery.Text = GenerateShortUrl(url, ViewState);
                    txtShortUrlExcelWebQuery.ForeColor = System.Drawing.Color.Green;
                }

                DdlShortcut.Items[5].Enabled = true;
                url = DWDisplay.BuildURLShortcut(Request.GetSchemeUserPasswordHostAndPort(), _dvMenu, _dvMenuItem, _dvFileItemOut, _dvMenuExeItem, false, DWShortcutMode.QlikView, formatInfo);
                txtShortCutQlikView.Text = url;
            }

            // REST links are offered only for items whose exact type is DVMenuQueryItem and that
            // list the REST format.
            if (IsRESTWebQuerySupported(_dvMenuExeItem) == false)
            {
                DdlShortcut.Items[4].Enabled = false;
            }
            else
            {
                DdlShortcut.Items[4].Enabled = true;
                var url = DWDisplay.BuildURLShortcut(Request.GetSchemeUserPasswordHostAndPort(), _dvMenu, _dvMenuItem, _dvFileItemOut, _dvMenuExeItem, false, DWShortcutMode.REST, formatInfo);
                txtShortCutRESTWebQuery.Text = url;
            }

            if (IsGDataTableSupported(_dvMenuExeItem) == false)
            {
                DdlShortcut.Items[3].Enabled = false;
            }
            else
            {
                DdlShortcut.Items[3].Enabled = true;
                var url = DWDisplay.BuildURLShortcut(Request.GetSchemeUserPasswordHostAndPort(), _dvMenu, _dvMenuItem, _dvFileItemOut, _dvMenuExeItem, false, DWShortcutMode.GoogleDataTable, formatInfo);
                txtShortCutGDataTable.Text = url;
            }

            // Computed once per page and then reused from ViewState.
            UpdateODataInfo();
            if ((oDataInfo == null) || !oDataInfo.Enabled)
            {
                DdlShortcut.Items[1].Enabled = false;
            }
            else
            {
                DdlShortcut.Items[1].Enabled = true;
                if (!string.IsNullOrWhiteSpace(oDataInfo.ODataUrl))
                {
                    txtShortCutOData.Text = oDataInfo.ODataUrl;
                    var queryStringForParameters = DVWEB.DWDisplay.BuildQueryStringForParametersValues(_dvMenuExeItem);
                    if (queryStringForParameters.Count > 0)
                    {
                        // Parameter values are appended only when there are any, so a plain feed
                        // URL gets no trailing "?".
                        txtShortCutOData.Text += "?" + queryStringForParameters.ToString();
                    }
                    switch (oDataInfo.CacheMode)
                    {
                        case ZalviroODataCacheMode.NoCache:
                            labODataInfo.Text = Menus.Share_OData_NoCache;
                            break;
                        case ZalviroODataCacheMode.Delayed:
                            // CacheDelayUnit indexes this array, so 0 to 2 select minutes, hours
                            // and days; for example 1 selects hours. Cache modes not listed leave
                            // the label unchanged.
                            var unitNames = new string[] { Menus.Share_OData_CacheUnit_Minutes, Menus.Share_OData_CacheUnit_Hours, Menus.Share_OData_CacheUnit_Days };
                            labODataInfo.Text = string.Format(Menus.Share_OData_CacheDelay,
                                oDataInfo.CacheDelay, unitNames[oDataInfo.CacheDelayUnit], (oDataInfo.GlobalCache) ? Menus.Share_OData_CacheGlobal : Menus.Share_OData_CacheUser);
                            break;
                        case ZalviroODataCacheMode.NoExpiration:
                            labODataInfo.Text = Menus.Share_OData_CacheNoExpiration;
                            break;
                    }
                }
            }

            // Keeps the cached StateBag in step with the dropdown so the static web method sees
            // the current selection.
            var cachedViewState = GetViewState(LabelPageGUID.Text);
            if (cachedViewState != null)
            {
                cachedViewState[DdlShortcutValueKey] = DdlShortcut?.SelectedValue;
            }

            if (!IsPostBack)
            {
                // A missing exec or "0" leaves the page idle. "1" first resets any previous
                // process. Any other value, such as Run's "2", starts polling without a reset
                // because Run already did it.
                var exec = DVQS.GetExec(Request.QueryString);
                if ((exec != null) && ("0" != exec))
                {
                    if ("1" == exec)
                    {
                        DWAsyncProcess.Reset(DVWEB.DWState.DVUser, Request.QueryString);
                    }
                    timerStatus.Enabled = true;
                    ShowStatus(PageState.Running);
                }
            }
        }
    }

    /// <summary>
    /// Running hides the run and export buttons, shows abort, and keeps the status timer going;
    /// Idle does the opposite and stops polling.
    /// </summary>
    private void ShowStatus(PageState state)
    {
        var Running = (state == PageState.Running);
        butRunOutput.Visible = !Running;
        butLocalExport.Visible = !Running;
        butAbortOutput.Visible = Running;
        timerStatus.Enabled = Running;
    }
    /// <summary>
    /// Applies the state persisted in ViewState.
    /// </summary>
    private void ShowStatus()
    {
        ShowStatus(State);
    }

    /// <summary>
    /// The save-output flag makes TimerStatus_Tick send the finished result to the download handler
    /// instead of Display.aspx.
    /// </summary>
    protected void LocalExport_Click(object sender, EventArgs e)
    {
        var queryString = HttpUtility.ParseQueryString("");
        DVQS.SetSaveOutput(queryString, true);
        Run(sender, queryString);
    }
    /// <summary>
    /// The executable item is stored under "taskkey" so the task page can read the current
    /// parameter values. Nothing is redirected when there is no executable item.
    /// </summary>
    protected void CreateTask_Click(object sender, EventArgs e)
    {
        DVWEB.DWState.NavMenuState = DVNavMenuState.Planify;

        var queryString = HttpUtility.ParseQueryString("");
        string urlBase;
        BuildURLShortcut(DWShortcutMode.Standard, CtrlOutputFormat.OutputFormatInfo, ref queryString, out urlBase);

        if (_dvMenuExeItem != null)
        {
            DVWEB.DWState.SetMenuExeItem(this.Context, "taskkey", _dvMenuExeItem);
            var url = "~/Tasks/ExportTask.aspx" + DVQS.BuildQS(queryString);
            Response.Redirect(url, true);
        }
    }
    /// <summary>
    /// Pivot creation uses the data-table shortcut mode and passes no output format.
    /// </summary>
    protected void CreatePivot_Click(object sender, EventArgs e)
    {
        DVWEB.DWState.NavMenuState = DVNavMenuState.Create;

        var queryString = HttpUtility.ParseQueryString("");
        string urlBase;
        BuildURLShortcut(DWShortcutMode.PivotDataTable, null, ref queryString, out urlBase);

        var url = "~/Create/PivotTable.aspx" + DVQS.BuildQS(queryString);
        Response.Redirect(url, true);
    }

    protected void Run_Click(object sender, EventArgs e)
    {
        System.Diagnostics.Trace.WriteLine("*********** Zalviro.WebPortal     " + System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     DVWEB_Menus_ShowParameters::Run_Click()");
        var queryString = HttpUtility.ParseQueryString("");
        Run(sender, queryString);
    }

    /// <summary>
    /// The status text changes only when a run is in progress, but cancellation is requested either
    /// way.
    /// </summary>
    protected void Abort_Click(object sender, EventArgs e)
    {
        if (State != PageState.Idle)
        {
            labStatus.Text = Resources.Resources.Status_Cancelling;
            labError.Text = "";
        }
        
        DWAsyncProcess.Cancel(DVWEB.DWState.DVUser, Request.QueryString);
    }

    /// <summary>
    /// Each tick adds 1000 ms until the interval reaches 5000 or more. A 2000 ms start would go
    /// 3000, 4000, 5000 and then stay there.
    /// </summary>
    protected void TimerStatus_Tick(object sender, EventArgs e)
    {
        if (timerStatus.Interval < 5000)
        {
            timerStatus.Interval += 1000;
        }

        var user = DVWEB.DWState.DVUser;
        var queryString = Request.QueryString;
        var status = DWAsyncProcess.Status(user, queryString);

        System.Diagnostics.Trace.WriteLine("*********** Zalviro.WebPortal     " + System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     TimerStatus_Tick - Interval = " + timerStatus.Interval.ToString() + "; status = " + status.ToString());

        // Both labels are cleared so each tick shows only the latest status.
        labStatus.Text = "";
        labError.Text = "";

        switch (status)
        {
            case DVAsyncStatus.Running:
                labStatus.Text = Resources.Resources.Status_Running;
                State = PageState.Running;
                break;
            case DVAsyncStatus.ComputationCompleted:
                // Acts only while still Running, so later ticks after the switch to Idle do not
                // redirect or download again.
                if (State == PageState.Running)
                {
                    State = PageState.Idle;
                    // Save Output Mode
                    if (DVQS.GetSaveOutput(Request.QueryString) == true)
                    {
                        // The session flag and download timer hand the file transfer to
                        // TimerDownload_Tick on the next tick.
                        Session["DVFileToDownload"] = true;
                        timerDownload.Enabled = true;
                    }
                    else
                    {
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
            case DVAsyncStatus.Idle:
                // No process exists yet, as after Run's reset, so this tick starts it. A start
                // error is rethrown; otherwise the page moves to Running.
                var asyncResult = DWAsyncProcess.BeginOrWait(Context, null, DVWEB.DWState.DVUser, Request.QueryString, DWAsyncProcessMode.Display, null);
                if (asyncResult.Status == DVAsyncStatus.Error)
                {
                    throw asyncResult.Error;
                }
                labStatus.Text = Resources.Resources.Status_Running;
                State = PageState.Running;
                break;
            case DVAsyncStatus.Error:
                var error = DWAsyncProcess.Error(user, queryString);
                // The message is HTML-encoded before display, and the page returns to Idle so the
                // user can run again.
                labError.Text = HttpUtility.HtmlEncode(error.Message);
                State = PageState.Idle;
                break;
        }

        // Applies the new state, which also stops the timer once the page is Idle.
        ShowStatus();
    }
    /// <summary>
    /// Clearing the session flag before redirecting sends the download only once. A tick that finds
    /// no flag turns the timer off.
    /// </summary>
    protected void TimerDownload_Tick(object sender, EventArgs e)
    {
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

    /// <summary>
    /// These accessors read the query string on every call; nothing is cached.
    /// </summary>
    protected string MenuID
    {
        get
        {
            return DVQS.GetMenuAlias(Request.QueryString);
        }
    }

    protected string MenuItemID
    {
        get
        {
            return DVQS.GetMenuItemId(Request.QueryString);
        }
    }
    protected string MenuItemType
    {
        get
        {
            return DVQS.GetItemType(Request.QueryString);
        }
    }
    protected string MenuItemName
    {
        get
        {
            return DVQS.GetItemName(Request.QueryString);
        }
    }
    protected string FileItemID
    {
        get
        {
            return DVQS.GetRelativePath(Request.QueryString);
        }
    }
    protected string FileItemType
    {
        get
        {
            return DVQS.GetType(Request.QueryString);
        }
    }
    /// <summary>
    /// long.Parse throws when the menu item id is missing or not a number.
    /// </summary>
    protected List<DVMenuItem> MenuItemPath
    {
        get
        {
            var menuID = MenuID;
            var itemID = long.Parse(MenuItemID);
            var curMenu = DVWEB.DWState.DVUser.GetMenu(menuID);

            return curMenu.GetMenuItemPath(itemID, FileItemID);
        }
    }
    /// <summary>
    /// Stored in ViewState, so DVFileItem must be a type view state can persist.
    /// </summary>
    private DVFileItem FileItem
    {
        get { return (DVFileItem)ViewState["_DVFileItem"]; }
        set { ViewState["_DVFileItem"] = value; }
    }
    /// <summary>
    /// Only shared-folder items produce a file path; every other item kind gives an empty list, so
    /// no file links are added to the navigation.
    /// </summary>
    protected List<DVFileItem> MenuFileItemPath
    {
        get
        {
            var menuID = MenuID;
            var itemID = long.Parse(MenuItemID);
            var curMenu = DVWEB.DWState.DVUser.GetMenu(menuID);
            var itm = curMenu.GetMenuItem(itemID, FileItemID);

            if (itm is DVMenuSharedFolderItem)
            {
                var sharedFolderItem = (DVMenuSharedFolderItem)itm;
                var relPath = FileItemID;
                
                // Si l'élément est un dossier partagé de groupe
                // on supprime la première partie du chemin (le nom du groupe)
                if (sharedFolderItem.IsGroupSharedFolder)
                {
                    relPath = DVMenuSharedFolderItem.PathRemoveComponent(FileItemID, 0);
                }
                return sharedFolderItem.GetMenuItemPath(relPath, MenuItemType, MenuItemName, DVWEB.DWState.DVUser);
            }
            return new List<DVFileItem>();
        }
    }
    
    /// <summary>
    /// Exact type comparisons are used, so subclasses of these item types do not qualify.
    /// </summary>
    private bool CanWebQueryOrAtomFeedBeSupported(DVMenuExeItem dvMenuExeItem)
    {
        if (dvMenuExeItem.GetType() == typeof(DVMenuQueryItem))
        {
            return true;
        }
        else
        {
            if ((dvMenuExeItem.GetType() == typeof(DVMenuReportItem)) && (DWMenuItems.GetNodeType(dvMenuExeItem) == DWMenuItems.NodeType.Report))
                return true;
            else
                return false;
        }
    }
    private bool CanGDataTableOrPDataTableBeSupported(DVMenuExeItem dvMenuExeItem)
    {
        // Query, cube and pivot items, matched by exact type, are the only kinds that may offer
        // the data-table formats.
        if (dvMenuExeItem.GetType() == typeof(DVMenuQueryItem) || dvMenuExeItem.GetType() == typeof(DVMenuCubeItem) || dvMenuExeItem.GetType() == typeof(DVMenuPivotItem))
        {
            return true;
        }
        else
        {
            return false;
        }
    }

    /// <summary>
    /// Each Is…Supported check combines a type gate with a case-insensitive lookup in the item's
    /// format list.
    /// </summary>
    private bool IsWebQuerySupported(DVMenuExeItem dvMenuExeItem)
    {
        if (!CanWebQueryOrAtomFeedBeSupported(dvMenuExeItem))
            return false;
        return dvMenuExeItem.Formats.Contains<string>(DVOutputFormatInfo.WebQuery, StringComparer.CurrentCultureIgnoreCase); 
    }
    private bool IsGDataTableSupported(DVMenuExeItem dvMenuExeItem)
    {
        if (!CanGDataTableOrPDataTableBeSupported(dvMenuExeItem))
            return false;
        return dvMenuExeItem.Formats.Contains<string>(DVOutputFormatInfo.GoogleDataTable, StringComparer.CurrentCultureIgnoreCase); 
    }
    private bool IsPDataTableSupported(DVMenuExeItem dvMenuExeItem)
    {
        if (!CanGDataTableOrPDataTableBeSupported(dvMenuExeItem))
            return false; 
        return dvMenuExeItem.Formats.Contains<string>(DVOutputFormatInfo.PivotDataTable, StringComparer.CurrentCultureIgnoreCase); 
    }
    private bool IsRESTWebQuerySupported(DVMenuExeItem dvMenuExeItem)
    {
        if (dvMenuExeItem.GetType() != typeof(DVMenuQueryItem))
            return false; 
        return dvMenuExeItem.Formats.Contains<string>(DVOutputFormatInfo.REST, StringComparer.CurrentCultureIgnoreCase); 
    }
    private bool IsAtomFeedSupported(DVMenuExeItem dvMenuExeItem)
    {
        if (!CanWebQueryOrAtomFeedBeSupported(dvMenuExeItem))
            return false; 

        return dvMenuExeItem.Formats.Contains<string>(DVOutputFormatInfo.Atom, StringComparer.CurrentCultureIgnoreCase); 
    }
    private bool IsXMLQuerySupported(DVMenuExeItem dvMenuExeItem)
    {
        if (dvMenuExeItem.GetType() != typeof(DVMenuQueryItem))
            return false; 
        return true;
    }

    /// <summary>
    /// Null means not yet computed. NullODataInfo is stored for unsupported cases so they are not
    /// looked up again.
    /// </summary>
    private ODataInfo oDataInfo
    {
        get { return (ODataInfo)ViewState["ODataInfo"]; }
        set { ViewState["ODataInfo"] = value; }
    }
    private ODataInfo UpdateODataInfo()
    {
        System.Diagnostics.Trace.WriteLine("*********** Zalviro.WebPortal     " + System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     IN UpdateODataInfo()");
        var _oDataInfo = oDataInfo;

        if (_oDataInfo == null)
        {
            // OData needs the licence and a shared-folder item, and then a file whose extension is
            // exactly ".wfv", compared case-sensitively.
            if (!Global.IsLicenceOData || _dvMenuSharedFolderItem == null)
            {
                _oDataInfo = ODataInfo.NullODataInfo;
            }
            else if (_dvFileItem.Extension != ".wfv")
            {
                _oDataInfo = ODataInfo.NullODataInfo;
            }
            else
            {
                var dvUser = DVWEB.DWState.DVUser;
                _oDataInfo = DVOData.GetWFVItemODataInfos(Context, dvUser, DVWEB.DWCookie.PWD, _dvMenuSharedFolderItem, _dvFileItem, _dvMenuExeItem.D7VEMItemType, _dvMenuExeItem.QueryName);
            }

            oDataInfo = _oDataInfo;
        }
        System.Diagnostics.Trace.WriteLine("*********** Zalviro.WebPortal     " + System.DateTime.Now.ToString("yyyy-MM-ddTHH:mm:ss.fffffff") + "     OUT UpdateODataInfo()");

        return _oDataInfo;
    }

    /// <summary>
    /// Each dropdown item's value names a control inside UpdatePanelShareLink. Only the selected
    /// one is shown, and values without a matching control are skipped.
    /// </summary>
    private void ShowShortcut()
    {
        //Show panel relative to DDL selected value
        foreach (ListItem item in DdlShortcut.Items)
        {
            var ctrl = UpdatePanelShareLink.FindControl(item.Value);
            if (ctrl != null)
            {
                ctrl.Visible = item.Value == DdlShortcut.SelectedValue;
            }
        }

        //Show generated shortcut for webquery
        labelShortUrlExcelWebQuery.Visible = ShortCutExcelWebQuery.Visible;
        // Like its label, the short-URL box is visible only while the web-query panel is shown.
        txtShortUrlExcelWebQuery.Visible = ShortCutExcelWebQuery.Visible;
    }

    /// <summary>
    /// Radio index 0 shows only the auto-run box and index 1 only the navbar box; any other index
    /// hides both.
    /// </summary>
    private void ShowShortcutInternetOptions()
    {
        ChkShorcutInternetAutoRun.Visible =  (RadShortcutInternetOptions.SelectedIndex == 0);
        ChkShorcutInternetShowNavbar.Visible = (RadShortcutInternetOptions.SelectedIndex == 1);
    }
}
