using System;
using System.Collections.Specialized;
using System.Linq;
using System.Reflection;
using System.Data.SQLite;
using System.IO;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using DVBLL;
using DVWEB;
using Xunit;
using ZalviRo.Driver.Interop.Secure;
using ZalviRo.Web.Google.Visualization.DataSource;

namespace Backend.Tests
{
    /// <summary>
    /// The portal's report run: a query of a project in a shared folder of the user's menu runs with the
    /// request's parameter values and is answered as Query.ashx and Download.ashx answer it (DWAsyncProcess.Send /
    /// Download). The run starts behind the web-player licence check of DWAsyncProcess.Begin (the licence stand-in
    /// refuses), as Begin starts it once the check has passed.
    /// </summary>
    [Collection("Driver service")]
    public class PortalReportRunTests
    {
        private static DVUser MenuWithAProject(string company, out string menuPath)
        {
            menuPath = Path.Combine(Path.GetTempPath(), "PortalRun" + Guid.NewGuid().ToString("N"));
            string sales = Path.Combine(menuPath, "Sales");
            Directory.CreateDirectory(sales);
            using (var cnx = new SQLiteConnection("Data Source=" + Path.Combine(sales, "sales.db")))
            {
                cnx.Open();
                using (var cmd = cnx.CreateCommand())
                {
                    cmd.CommandText = "CREATE TABLE customer(id INTEGER, name TEXT, country TEXT);" +
                                      "INSERT INTO customer VALUES (1,'Ada','FR'),(2,'Bob','DE'),(3,'Cyd','FR');";
                    cmd.ExecuteNonQuery();
                }
            }
            File.WriteAllText(Path.Combine(sales, "sales.wfv"), "<project database=\"sales.db\" alias=\"SALES\"><query name=\"Customers\">" +
                "<sql>SELECT id, name FROM customer WHERE country = @country ORDER BY id</sql><parameter name=\"country\" type=\"string\">FR</parameter>" +
                "<column name=\"id\" type=\"long\" /><column name=\"name\" type=\"string\" length=\"20\" heading=\"Name\" /></query></project>");
            // each client made when it is called (under Mono one made and not called holds up the service's next connections)
            using (var companies = new ZalviroCompaniesManagement())
            {
                companies.InitConnection("admin", "r1");
                companies.AddNewCompany(company, true);
            }
            using (var users = new ZalviroUsersManagement())
            {
                users.InitConnection("admin", "r1");
                users.AddNewUser(company, "runner", "Runner", "pw", true, false, false);
            }
            using (var groups = new ZalviroGroupsManagement())
            {
                groups.InitConnection("admin", "r1");
                groups.AddNewGroup(company, "Runners", true, false, "Runners");
                using (var links = new ZalviroUsersGroupsManagement())
                {
                    links.InitConnection("admin", "r1");
                    links.AddUserToGroup(company, "Runners", "runner");
                }
                using (var menus = new ZalviroMenusManagement())
                {
                    menus.InitConnection("admin", "r1");
                    menus.AddNewMenu(company, "RunMenu", menuPath, 0);
                }
                groups.AddMenuToGroup(company, "Runners", "RunMenu");
            }
            return new DVUser(20, "runner", "127.0.0.1", "pw", "run-" + company, "r2", DVSecurity.AuthMode.ZALVIRO, company);
        }

        private const string Customers = "__ma=RunMenu&__mi=1&__rp=sales.wfv&__t=vision&__it=9&__in=Customers";

        /// <summary>
        /// The request's handler as the site gives it (Query.ashx: its handler factory; Download.ashx with download=1),
        /// then what DWAsyncProcess.Begin runs once its web-player licence check has passed (the licence stand-in refuses
        /// it): the query's item found from the query string and its run started by Begin's own BeginDynamic (a Google
        /// Data Table's from the query string alone), then the handler's end.
        /// </summary>
        public static void Run(HttpContext context)
        {
            bool download = context.Request.QueryString["download"] == "1";
            IHttpAsyncHandler handler = download ? new Menus_Download() : QueryHandler(context);
            // what the handler's begin hands Begin (Menus_QueryImpl.InternalBegin)
            NameValueCollection qs = HttpUtility.ParseQueryString(context.Request.QueryString.ToString());
            DVQS.SetParamValueOptions(qs, DVQS.ParamValueOptions.FirstValue);
            qs["__reqId"] = Guid.NewGuid().ToString("N");
            DataSourceRequest request = null;
            if (qs["tqx"] != null)
            {
                request = new DataSourceRequest(context.Request);
                request.ValidateParameters();
                request.ParseQuery();
            }
            var beginDynamic = typeof(DWAsyncProcess).GetMethods(BindingFlags.NonPublic | BindingFlags.Static).Where(m => m.Name == "BeginDynamic");
            object result;
            if (!download && DVQS.GetFormat(qs) == "Google Data Table")
                result = beginDynamic.Single(m => m.GetParameters().Length == 5).Invoke(null, new object[] { context, null, DWState.DVUser, qs, request });
            else
            {
                DVMenu menu = null; DVMenuSharedFolderItem shared = null; DVMenuItem folder = null, item = null; DVFileItem parent = null, file = null;
                DWDisplay.GetMenuItemFromQS(DWState.DVUser, DWState.DVUser.DVMenus, qs, false, download ? DWAsyncProcessMode.Download : DWAsyncProcessMode.Send,
                    ref menu, ref shared, ref folder, ref parent, ref file, ref item);
                var query = (DVMenuExeItem)item;
                result = beginDynamic.Single(m => m.GetParameters().Length == 7).Invoke(null, new object[] { context, null, DWState.DVUser, qs, request, query.Menu.Path, query });
            }
            if (!((IAsyncResult)result).AsyncWaitHandle.WaitOne(60000))
                throw new TimeoutException("the run did not end");
            handler.EndProcessRequest((IAsyncResult)result);
        }

        /// <summary>The handler that Query.ashx's factory gives for the request (the site's application, Global).</summary>
        static IHttpAsyncHandler QueryHandler(HttpContext context)
        {
            context.ApplicationInstance = new Global();
            IHttpHandler handler = new Menu_QueryHandlerFactory().GetHandler(context, "GET", context.Request.Path, null);
            Assert.IsType<Menus_Query>(handler);   // a known session: the handler with the read-only session
            return (IHttpAsyncHandler)handler;
        }

        /// <summary>Query.ashx's handler (its factory's) through its begin and end: a Google request that the handler refuses before the run.</summary>
        static void Refused(HttpContext context)
        {
            IHttpAsyncHandler handler = QueryHandler(context);
            handler.EndProcessRequest(handler.BeginProcessRequest(context, null, null));
        }

        private static string Request(DVUser user, string query)
        {
            return PortalSite.Request("Menus/Query.ashx", query, user, Run, header: "Content-Disposition");
        }

        /// <summary>The parameter control (its slots as its markup holds them) shown for the query of the project: each visible slot's title=value.</summary>
        static void ShowParams(HttpContext context, string project)
        {
            var item = new DVMenuQueryItem { FileName = project, QueryName = "Customers" };
            item.BuildParamsList(null, null, null, 0, true, true);
            var control = new ParamsControl();
            for (int i = 0; i < 30; i++)
            {
                control.Controls.Add(new TableRow { ID = "trParams" + i });
                control.Controls.Add(new Label { ID = "Title" + i });
                control.Controls.Add(new TextBox { ID = "Value" + i });
                control.Controls.Add(new CheckBox { ID = "NotIgnore" + i });
                control.Controls.Add(new CheckBox { ID = "RecalcParam" + i });
                control.Controls.Add(new ListValuesControl { ID = "ListValuesControl" + i });
                control.Controls.Add(new TimePickerControl { ID = "TimePicker" + i });
                control.Controls.Add(new ImageButton { ID = "LoadValues" + i });
                control.Controls.Add(new ImageButton { ID = "LoadTimePicker" + i });
                control.Controls.Add(new ZalviRo.Web.UI.Controls.HighlightLabel { ID = "ParamError" + i });
            }
            control.Show(item);
            var shown = new System.Collections.Generic.List<string>();
            for (int i = 0; i < 30; i++)
                if (control.FindControl("trParams" + i).Visible)
                    shown.Add(((Label)control.FindControl("Title" + i)).Text + "=" + ((TextBox)control.FindControl("Value" + i)).Text);
            context.Response.Write(string.Join(";", shown));
        }

        /// <summary>
        /// /Menus/ShowParameters.aspx in the request (the user signed in): the page with the controls its markup holds,
        /// through its Init and Load.
        /// </summary>
        private static DVWEB_Menus_ShowParameters ShowParametersPage(HttpContext context)
        {
            var page = new DVWEB_Menus_ShowParameters();
            typeof(Page).GetMethod("SetContext", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { context });
            AddMarkupControls(page);
            foreach (string shortcut in new[] { "ShortCutInternet", "ShortCutOData", "ShortCutExcelWebQuery", "ShortCutGDataTable", "ShortCutRESTWebQuery", "ShortCutQlikView" })
                ((DropDownList)page.FindControl("DdlShortcut")).Items.Add(shortcut);
            var internetOptions = (RadioButtonList)page.FindControl("RadShortcutInternetOptions");
            internetOptions.Items.Add("ShowParameters.aspx");
            internetOptions.Items.Add("Display.aspx");
            internetOptions.SelectedIndex = 0;
            var formats = (RadioButtonList)page.FindControl("CtrlOutputFormat").FindControl("radFormat");
            formats.DataValueField = "Format";
            formats.DataTextField = "Label";
            Invoke(page, "OnInit", EventArgs.Empty);
            Invoke(page, "Page_Load", page, EventArgs.Empty);
            Invoke(page.FindControl("ParamsControl"), "Page_Load", page, EventArgs.Empty);
            return page;
        }

        /// <summary>Each control field of the page and of its user controls, as the markup declares them.</summary>
        private static void AddMarkupControls(Control owner)
        {
            foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                if (typeof(Control).IsAssignableFrom(field.FieldType) && field.GetValue(owner) == null)
                {
                    var control = (Control)Activator.CreateInstance(field.FieldType);
                    control.ID = field.Name;
                    field.SetValue(owner, control);
                    owner.Controls.Add(control);
                    if (control is UserControl)
                        AddMarkupControls(control);
                }
        }

        private static void Invoke(object target, string method, params object[] args)
        {
            try
            {
                target.GetType().GetMethods(BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance)
                    .First(m => m.Name == method && m.GetParameters().Length == args.Length).Invoke(target, args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException is System.Threading.ThreadAbortException)
            {
                System.Threading.Thread.ResetAbort();
            }
        }

        /// <summary>The page's PreRender, then its parameter control's (as the page's tree runs them).</summary>
        private static void PreRender(Page page)
        {
            Invoke(page, "OnPreRender", EventArgs.Empty);
            Invoke(page.FindControl("ParamsControl"), "OnPreRender", EventArgs.Empty);
        }

        /// <summary>The text of the page's control (or of its parameter control's) of that id.</summary>
        private static string Text(Page page, string id)
        {
            Control control = page.FindControl(id) ?? page.FindControl("ParamsControl").FindControl(id);
            return (string)control.GetType().GetProperty("Text").GetValue(control);
        }

        /// <summary>The page's link, shortened by its web method while the Excel web query shortcut is chosen, then asked of /ShortUrl.ashx.</summary>
        private static void ShortenedLink(HttpContext context)
        {
            var page = ShowParametersPage(context);
            ((DropDownList)page.FindControl("DdlShortcut")).SelectedValue = "ShortCutExcelWebQuery";
            PreRender(page);
            string link = Text(page, "txtShortCutInternet");
            string shortUrl = DVWEB_Menus_ShowParameters.GenerateShortUrlWebMethod(link, Text(page, "LabelPageGUID"));
            var response = new HttpResponse(new StringWriter());
            try { new ShortUrl().ProcessRequest(new HttpContext(new HttpRequest("", shortUrl, ""), response)); }
            catch (System.Threading.ThreadAbortException) { System.Threading.Thread.ResetAbort(); }
            context.Response.Write(link + " " + shortUrl + " " + response.StatusCode + " " + response.RedirectLocation);
        }

        /// <summary>What the page shows for a menu item that the menu does not hold.</summary>
        private static void MissingItem(HttpContext context)
        {
            var page = ShowParametersPage(context);
            PreRender(page);
            context.Response.Write(Text(page, "labError"));
        }

        [Fact]
        public void TheParameterControlOfAQueryListsItsParameterWithItsDefaultValue()
        {
            string menuPath;
            MenuWithAProject("PortalRun4", out menuPath);
            try
            {
                Assert.Equal("country=FR", PortalSite.Request("Menus/ShowParameters.aspx", "", null,
                    PortalSite.Calling(typeof(PortalReportRunTests), nameof(ShowParams), Path.Combine(menuPath, "Sales", "sales.wfv"))));
            }
            finally
            {
                Directory.Delete(menuPath, true);
            }
        }

        private static string OnSite(string company, string query, string method)
        {
            string menuPath;
            DVUser user = MenuWithAProject(company, out menuPath);
            try
            {
                return PortalSite.Request("Menus/ShowParameters.aspx", query, user, PortalSite.Calling(typeof(PortalReportRunTests), method));
            }
            finally
            {
                Directory.Delete(menuPath, true);
            }
        }

        /// <summary>A report's XML output that holds no style sheet instruction yet, shown as Display.ashx shows it.</summary>
        static void ShowReportWithoutStyleSheet(HttpContext context)
        {
            Directory.CreateDirectory(Global.TempFolder);
            string path = Path.Combine(Global.TempFolder, "report" + Guid.NewGuid().ToString("N") + ".xml");
            File.WriteAllText(path, "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n<report><general /><row><name>Ada</name></row></report>");
            try
            {
                new DWDataHTML().SuccessDisplay(context, path);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AReportOutputWithoutAStyleSheetIsShownWithThePortalsStyleSheet()
        {
            string shown = PortalSite.Request("Menus/Display.ashx", "", null, PortalSite.Calling(typeof(PortalReportRunTests), nameof(ShowReportWithoutStyleSheet)));
            Assert.DoesNotContain(PortalSite.Failed, shown);
            int styleSheet = shown.IndexOf("<?xml-stylesheet type=\"text/xsl\" href=\"/dvtools/xsl/d7vision.xsl\"?>");
            Assert.True(styleSheet >= 0 && styleSheet < shown.IndexOf("<report>"), shown);
            Assert.Contains("<name>Ada</name>", shown);
        }

        [Fact]
        public void TheShortUrlOfTheParameterPageRedirectsToThePage()
        {
            string[] answer = OnSite("PortalRun6", Customers, nameof(ShortenedLink)).Split(' ');
            Assert.True(answer.Length == 4, string.Join(" ", answer));
            Assert.Contains("/Menus/ShowParameters.aspx?", answer[0]);
            Assert.Contains("/shorturl.ashx?u=", answer[1]);
            Assert.Equal("301", answer[2]);
            Assert.Equal(answer[0], answer[3]);
        }

        [Fact]
        public void TheParameterPageOfAMissingMenuItemAnswersItsError()
        {
            Assert.Equal("The menu item is not valid!", OnSite("PortalRun7", "__ma=RunMenu&__mi=9", nameof(MissingItem)));
        }

        /// <summary>
        /// The parameter page reloaded by its run (exec 2) with the request's value: the run starts as the first tick of
        /// the status timer starts it (BeginDynamic, once the licence check has passed), the timer ticks till the page redirects to
        /// Display.aspx, whose frame asks /Menus/Display.ashx with the same query; the output its page shows.
        /// </summary>
        private static void PageRunDisplayed(HttpContext context)
        {
            var page = ShowParametersPage(context);
            var item = (DVMenuExeItem)typeof(DVWEB_Menus_ShowParameters).GetField("_dvMenuExeItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
            NameValueCollection qs = context.Request.QueryString;
            var param = new DVAsyncProcessParam
            {
                ProcessID = qs.ToString(),
                User = DWState.DVUser,
                MenuPath = item.Menu.Path,
                DestPath = Global.TempFolder,
                OutputFormat = DVOutputFormatInfo.Parse(DVQS.GetFormat(qs), null, item, false)
            };
            Global.AsyncProcessCache.Add(param.User, qs, DVAsyncProcess.BeginExecute(context, null, item, param));
            Type pageType = typeof(DVWEB_Menus_ShowParameters);
            pageType.GetProperty("State", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, Enum.Parse(pageType.GetNestedType("PageState", BindingFlags.NonPublic), "Running"));
            for (int tick = 0; context.Response.RedirectLocation == null && tick < 100; tick++)
            {
                System.Threading.Thread.Sleep(200);
                Invoke(page, "TimerStatus_Tick", page, EventArgs.Empty);
            }
            string display = context.Response.RedirectLocation;
            var output = new StringWriter();
            var frame = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("Menus/Display.ashx", display.Substring(display.IndexOf('?') + 1), output));
            SessionStateUtility.AddHttpSessionStateToContext(frame, SessionStateUtility.GetHttpSessionStateFromContext(context));
            HttpContext.Current = frame;
            try
            {
                var handler = new Menus_Display();
                IAsyncResult result = handler.BeginProcessRequest(frame, null, null);
                if (!result.AsyncWaitHandle.WaitOne(60000))
                    throw new TimeoutException("Display.ashx did not end");
                handler.EndProcessRequest(result);
                frame.Response.Flush();
            }
            finally
            {
                HttpContext.Current = context;
            }
            // the frame's page shows the output that its iframe links (a file of the site)
            string frameSource = System.Text.RegularExpressions.Regex.Match(output.ToString(), "<iframe src=\"([^\"]*)\"").Groups[1].Value;
            context.Response.Write(File.ReadAllText(context.Server.MapPath(new Uri(HttpUtility.HtmlDecode(frameSource)).AbsolutePath)));
        }

        [Fact]
        public void TheParameterPageRunsWithTwoValuesAndDisplaysDifferentRows()
        {
            string menuPath;
            DVUser user = MenuWithAProject("PortalRun8", out menuPath);
            try
            {
                var run = PortalSite.Calling(typeof(PortalReportRunTests), nameof(PageRunDisplayed));
                string fr = PortalSite.Request("Menus/ShowParameters.aspx", Customers + "&__f=HTML&__x=2&__p_country=FR", user, run);
                string de = PortalSite.Request("Menus/ShowParameters.aspx", Customers + "&__f=HTML&__x=2&__p_country=DE", user, run);
                Assert.Contains("Ada", fr);
                Assert.DoesNotContain("Bob", fr);
                Assert.Contains("Bob", de);
                Assert.DoesNotContain("Ada", de);
            }
            finally
            {
                Directory.Delete(menuPath, true);
            }
        }

        [Fact]
        public void AReportQueryRunsWithTwoParameterValuesAndGivesDifferentRows()
        {
            string menuPath;
            DVUser user = MenuWithAProject("PortalRun1", out menuPath);
            try
            {
                string fr = Request(user, Customers + "&__f=HTML&__p_country=FR");
                string de = Request(user, Customers + "&__f=HTML&__p_country=DE");
                Assert.Contains("<td>Ada</td>", fr);
                Assert.Contains("<td>Cyd</td>", fr);
                Assert.DoesNotContain("Bob", fr);
                Assert.Contains("<td>Bob</td>", de);
                Assert.DoesNotContain("Ada", de);
            }
            finally
            {
                Directory.Delete(menuPath, true);
            }
        }

        [Fact]
        public void QueryAnswersTheSameRowsAsHtmlXmlAndTheDataTableJson()
        {
            string menuPath;
            DVUser user = MenuWithAProject("PortalRun2", out menuPath);
            try
            {
                string html = Request(user, Customers + "&__f=HTML&__p_country=DE");
                string xml = Request(user, Customers + "&__f=XML&__p_country=DE");
                string json = Request(user, Customers + "&__f=Google+Data+Table&__p_country=DE&tqx=reqId:7");
                Assert.Contains("<td>Bob</td>", html);
                Assert.Contains("Bob", xml);
                Assert.DoesNotContain("Ada", xml);
                Assert.Contains("\"reqId\":7", json);
                Assert.Contains("\"status\":\"ok\"", json);
                Assert.Contains("Bob", json);
                Assert.DoesNotContain("Ada", json);

                string refused = PortalSite.Request("Menus/Query.ashx", Customers + "&__f=Google+Data+Table&tqx=reqId:8;out:csv", user, Refused);
                Assert.Contains("\"reqId\":8", refused);
                Assert.Contains("\"status\":\"error\"", refused);
                Assert.Contains("Output format not supported.", refused);
            }
            finally
            {
                Directory.Delete(menuPath, true);
            }
        }

        [Fact]
        public void AFileMadeByARunDownloadsAsAnAttachment()
        {
            string menuPath;
            DVUser user = MenuWithAProject("PortalRun3", out menuPath);
            try
            {
                string download = Request(user, Customers + "&__f=XLSX&__p_country=FR&download=1");
                Assert.StartsWith("attachment; filename*=UTF-8''Customers.xlsx", download);
                Assert.Contains("PK", download);
            }
            finally
            {
                Directory.Delete(menuPath, true);
            }
        }

        [Fact]
        public void TheDataHandlerSendsTheFileOfAnExportByItsIdAndTheErrorOfAnUnknownId()
        {
            string dir = Path.Combine(Path.GetTempPath(), "PortalData" + Guid.NewGuid().ToString("N"));
            string project = ExportExample.Program.CreateProject(dir);
            try
            {
                DVUser user = null;
                DriverServiceCollection.WithinSeconds(60, () => user = PortalSignIn.SignIn("__defaultZalviRoCompany", "data33", "pw"));
                string[] answers = PortalSite.Request("Data.ashx", "", user, PortalSite.Calling(typeof(PortalReportRunTests), nameof(ExportsSent), project))
                    .Split(new[] { "\n--\n" }, StringSplitOptions.None);
                Assert.True(answers.Length == 3, string.Join("\n--\n", answers));
                Assert.StartsWith("filename=Customers.xml|", answers[0]);
                Assert.Contains("Bob", answers[0]);
                Assert.StartsWith("filename=Customers.xlsx|PK", answers[1]);
                Assert.Equal("|D7VEM: no item with ID 9 for export.\nParameter name: ID", answers[2]);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        /// <summary>
        /// Two exports of the project's query (its XML data, then an .xlsx) made by a subscriber of the export office, each
        /// asked of /Data.ashx by the subscriber and its id, then an id the subscriber has not: each answer's
        /// Content-Disposition and content.
        /// </summary>
        static void ExportsSent(HttpContext context, string project)
        {
            var office = new D7VEMLib.VEMOfficeClass();
            string subscriber = office.SubscribeEx(null);
            try
            {
                D7VEMLib.VEMExportManager exports = office.Enter(subscriber);
                var ids = new System.Collections.Generic.List<int>();
                foreach (string format in new[] { "XML Data", "XLSX" })
                {
                    ids.Add(exports.PrepareNewExport(project, 1, "Customers"));
                    exports.Enter(ids.Last()).ExportOutputFormat(null, format, "", "", "", Global.TempFolder, 0);
                }
                ids.Add(9);
                context.Response.Write(string.Join("\n--\n", ids.Select(id =>
                {
                    var output = new StringWriter();
                    var data = new HttpContext(new PortalSite.SiteRequest("Data.ashx", DVQS.CookieIDKey + "=" + subscriber + "&" + DVQS.VemExportIdKey + "=" + id, null, null, output));
                    new DVWEB.Data().ProcessRequest(data);
                    data.Response.Flush();
                    return data.Response.Headers["Content-Disposition"] + "|" + output;
                })));
            }
            finally
            {
                office.Delete(subscriber);
            }
        }
    }
}
