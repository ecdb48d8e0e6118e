using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI.WebControls;
using Xunit;
using DVBLL;
using DVWEB;
using ZalviRo.Driver.Interop.Secure;

namespace Backend.Tests
{
    /// <summary>
    /// The portal's menus: a project's queries in a shared folder, found as the client tree's
    /// service asks DWDisplay for them, for a user signed in through the Driver service; the short URLs.
    /// </summary>
    [Collection("Driver service")]
    public class PortalMenusTests
    {
        [Fact]
        public void TheTreeFindsTheQueriesOfAProjectInASharedFolderAndRefusesAMissingItem()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                string menuPath = Path.Combine(Path.GetTempPath(), "PortalTree" + System.Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(menuPath, "Sales"));
                File.WriteAllText(Path.Combine(menuPath, "Sales", "sales.wfv"), "<project database=\"sales.db\" alias=\"SALES\">"
                    + "<query name=\"Customers\"><sql>SELECT 1</sql></query><query name=\"Orders\"><sql>SELECT 2</sql></query><report name=\"By country\" /></project>");
                try
                {
                    DVUser user = PortalSignIn.SignIn("PortalTree", "builder", "pw", "Builders", menuPath, new[] { "BuildMenu" });

                    DVMenu menu = null; DVMenuSharedFolderItem shared = null; DVMenuItem item = null, leafItem = null; DVFileItem file = null, leaf = null;
                    DWDisplay.GetMenuItem(user, user.DVMenus, "BuildMenu", "1", "sales.wfv", "vision", ((int)DVFileItemType.fitQueriesFolder).ToString(), null, true,
                        ref menu, ref shared, ref item, ref file, ref leaf, ref leafItem);
                    Assert.Equal(new[] { "Customers", "Orders" }, leaf.Items.Select(i => i.DisplayName));
                    Assert.Equal(DVFileItemType.fitQuery, leaf.Items[0].Type);

                    var ex = Assert.Throws<System.Exception>(() => DWDisplay.GetMenuItem(user, user.DVMenus, "BuildMenu", "9", null, null, null, null, true,
                        ref menu, ref shared, ref item, ref file, ref leaf, ref leafItem));
                    Assert.Equal("The menu item is not valid!", ex.Message);
                }
                finally
                {
                    Directory.Delete(menuPath, true);
                }
            });
        }

        [Fact]
        public void AShortUrlAnswersItsLongUrlAndAnUnknownOneTheNotFoundPage()
        {
            // System.Web's runtime, once touched, makes a domain's configuration the web one (other classes then miss the
            // tests' connection strings): the handler runs in a domain of its own.
            AppDomain domain = TestDomain.Create("PortalMenusShortUrl");
            try
            {
                domain.DoCallBack(AskAShortUrlAndAnUnknownOne);
                string longUrl = (string)domain.GetData("longUrl");
                Assert.Equal((string)domain.GetData("shortUrl"), (string)domain.GetData("lookedUp"));
                Assert.Equal(400, (int)domain.GetData("unknownStatus"));
                Assert.Equal(301, (int)domain.GetData("status"));
                Assert.Equal(longUrl, (string)domain.GetData("location"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void AskAShortUrlAndAnUnknownOne()
        {
            string longUrl = "http://localhost/Menus/Query.ashx?m=BuildMenu&id=1&format=WebQuery";
            string shortUrl = Global.TempShortUrlCache.CreateShortUrl(longUrl);
            AppDomain.CurrentDomain.SetData("longUrl", longUrl);
            AppDomain.CurrentDomain.SetData("shortUrl", shortUrl);
            AppDomain.CurrentDomain.SetData("lookedUp", Global.TempShortUrlCache.LookupShortUrl(longUrl));

            var response = new HttpResponse(new StringWriter());
            new ShortUrl().ProcessRequest(new HttpContext(new HttpRequest("", shortUrl.Replace("u=", "u=x"), ""), response));
            AppDomain.CurrentDomain.SetData("unknownStatus", response.StatusCode);

            response = new HttpResponse(new StringWriter());
            try { new ShortUrl().ProcessRequest(new HttpContext(new HttpRequest("", shortUrl, ""), response)); }
            catch (System.Threading.ThreadAbortException) { System.Threading.Thread.ResetAbort(); }
            AppDomain.CurrentDomain.SetData("status", response.StatusCode);
            AppDomain.CurrentDomain.SetData("location", response.RedirectLocation);
        }

        private static string Request(string page, string query, string contentType, byte[] body, DVUser user, System.Action<HttpContext> run)
        {
            return PortalSite.Request(page, query, user, run, contentType, body);
        }

        private static string NewMenuFolder(string name, params string[] folders)
        {
            string menuPath = Path.Combine(Path.GetTempPath(), name + System.Guid.NewGuid().ToString("N"));
            foreach (string folder in folders)
                Directory.CreateDirectory(Path.Combine(menuPath, folder));
            return menuPath;
        }

        [Fact]
        public void TheMenuTreeOfTheStartPageListsTheMenusOfTheSignedInUser()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                string menuPath = NewMenuFolder("PortalStart", "Reports");
                try
                {
                    DVUser user = PortalSignIn.SignIn("PortalStart", "starter", "pw", "Starters", menuPath, new[] { "Sales", "Stock" }, "Finance");
                    string tree = Request("Default.aspx", "", null, null, user, context =>
                    {
                        // the start page's own tree loading, on the tree control its markup holds
                        var page = new Default();
                        var tree = new System.Web.UI.WebControls.TreeView();
                        typeof(Default).GetField("treeMenuItems", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, tree);
                        typeof(Default).GetMethod("LoadTreeMenuItems", BindingFlags.NonPublic | BindingFlags.Instance, null, System.Type.EmptyTypes, null).Invoke(page, null);
                        context.Response.Write(string.Join("|", tree.Nodes.Cast<System.Web.UI.WebControls.TreeNode>().Select(n => n.Text + ">" + n.NavigateUrl)));
                    });
                    Assert.Equal(new[] { "Sales", "Stock" }, tree.Split('|').Select(n => n.Split('>')[0]).OrderBy(n => n));
                    Assert.Contains("Menu.aspx?__ma=Sales", tree);
                }
                finally
                {
                    Directory.Delete(menuPath, true);
                }
            });
        }

        [Fact]
        public void AFolderListsItsFilesAndAFileOfItDownloadsFromItsLink()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                string menuPath = NewMenuFolder("PortalFolder", "Reports");
                File.WriteAllText(Path.Combine(menuPath, "Reports", "march.csv"), "a;b");
                File.WriteAllText(Path.Combine(menuPath, "Reports", "april.csv"), "c;d");
                try
                {
                    DVUser user = PortalSignIn.SignIn("PortalFolder", "folder", "pw", "Folders", menuPath, new[] { "Files" });
                    string listed = Request("Menus/MenuShareFolder.aspx", "__ma=Files&__mi=1", null, null, user, context =>
                    {
                        // as the shared folder's page first loads its grid (LoadGridFileItems(!IsPostBack))
                        DVMenu menu = null; DVMenuSharedFolderItem shared = null; DVMenuItem item = null, leafItem = null; DVFileItem file = null, leaf = null;
                        DWDisplay.GetMenuItem(DWState.DVUser, DWState.DVUser.DVMenus, "Files", "1", null, "", null, null, true, ref menu, ref shared, ref item, ref file, ref leaf, ref leafItem);
                        context.Response.Write(string.Join("|", DWMenuItems.GetMenuFileItems(context, menu, shared).Select(l => l.Text + ">" + l.URL)));
                    });
                    var links = listed.Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries).ToDictionary(l => l.Split('>')[0], l => l.Split('>')[1]);
                    Assert.Equal(new[] { "april", "march" }, links.Keys.OrderBy(n => n));

                    // a file's link opens /Menus/Display.aspx, whose content comes from the handlers with the same query
                    Assert.StartsWith("~/Menus/Display.aspx?", links["march"]);
                    string download = PortalSite.Request("Menus/Download.ashx", links["march"].Split('?')[1], user, DownloadBehindTheLicence, header: "Content-Disposition");
                    Assert.Equal("attachment; filename*=UTF-8''march.csv\na;b", download);
                }
                finally
                {
                    Directory.Delete(menuPath, true);
                }
            });
        }

        /// <summary>
        /// What /Menus/Download.ashx runs for a shared folder's file once DWAsyncProcess.Begin's web-player licence
        /// check passed (the licence stand-in refuses it), then the handler's end.
        /// </summary>
        static void DownloadBehindTheLicence(HttpContext context)
        {
            DVMenu menu = null; DVMenuSharedFolderItem shared = null; DVMenuItem folder = null, item = null; DVFileItem parent = null, file = null;
            DWDisplay.GetMenuItemFromQS(DWState.DVUser, DWState.DVUser.DVMenus, context.Request.QueryString, false, DWAsyncProcessMode.Download,
                ref menu, ref shared, ref folder, ref parent, ref file, ref item);
            Assert.Equal(DWMenuItems.NodeType.File, DWMenuItems.GetNodeType(file));
            var result = (DVAsyncResult)typeof(DWAsyncProcess).GetMethod("OpenFile", BindingFlags.NonPublic | BindingFlags.Static)
                .Invoke(null, new object[] { context, null, null, shared.GetFilePath(file) });
            DWAsyncProcess.Download(result);
        }

        /// <summary>The links the menu's page lists (its shared folders), then the calendar page of the dated one and of the one without files.</summary>
        [Fact]
        public void ACalendarFolderShowsTheDatesOfItsFilesAndOneWithoutFilesGoesToTheFolderPage()
        {
            string menuPath = NewMenuFolder("PortalCalendar", "daily", "monthly/archive");
            File.WriteAllText(Path.Combine(menuPath, "daily", "20240301.csv"), "a;b");
            File.WriteAllText(Path.Combine(menuPath, "daily", "20240415.csv"), "c;d");
            string web = Path.Combine(menuPath, "dated.wmu");
            File.WriteAllText(web, "sharedfolder Daily = daily | calendar\nsharedfolder Monthly = monthly | calendar\n");
            try
            {
                DVUser user = null;
                DriverServiceCollection.WithinSeconds(60, () => user = PortalSignIn.SignIn("PortalCalendar", "calendar", "pw", "Calendars", web, new[] { "Dated" }));
                string links = Request("Menus/Menu.aspx", "__ma=Dated", null, null, user, context =>
                    context.Response.Write(string.Join("|", DWMenuItems.GetMenuItems(context, DWState.DVUser.GetMenu("Dated")).Select(l => l.Text + ">" + l.URL))));
                Assert.Equal("Daily>~/Menus/MenuCalendarSharedFolder.aspx?__ma=Dated&__mi=1|Monthly>~/Menus/MenuCalendarSharedFolder.aspx?__ma=Dated&__mi=2", links);

                string daily = Request("Menus/MenuCalendarSharedFolder.aspx", "__ma=Dated&__mi=1", null, null, user, CalendarPage);
                Assert.Contains("var g_filesbydate = {\"20240301\":{\"Filenames\":[\"20240301.csv\"],\"Url\":\"/Menus/Display.aspx?__ma=Dated&__mi=1&__rp=20240301.csv\"},"
                    + "\"20240415\":{\"Filenames\":[\"20240415.csv\"],\"Url\":\"/Menus/Display.aspx?__ma=Dated&__mi=1&__rp=20240415.csv\"}};", daily);
                Assert.Contains("<input type=\"hidden\" id=\"currentDate\" value=\"20240415\"/>", daily);
                Assert.Equal("/Menus/MenuShareFolder.aspx?__ma=Dated&__mi=2", Request("Menus/MenuCalendarSharedFolder.aspx", "__ma=Dated&__mi=2", null, null, user, CalendarPage));
            }
            finally
            {
                Directory.Delete(menuPath, true);
            }
        }

        /// <summary>The calendar page's first load, then its form as it renders (or where the page redirects).</summary>
        static void CalendarPage(HttpContext context)
        {
            var page = PortalSite.Page<DVWEB_Menus_MenuCalendarSharedFolder>(context);
            PortalSite.Call(page, "Page_PreInit", page, EventArgs.Empty);
            PortalSite.Call(page, "Page_Load", page, EventArgs.Empty);
            var html = new StringWriter();
            if (context.Response.RedirectLocation == null)
                page.Form.RenderControl(new System.Web.UI.HtmlTextWriter(html));
            string location = context.Response.RedirectLocation;
            context.Response.Clear();
            context.Response.Write(location ?? html.ToString());
        }

        [Fact]
        public void AProjectsPageListsItsQueriesAndRefusesAMissingItem()
        {
            string menuPath = NewMenuFolder("PortalWfv", "Sales");
            File.WriteAllText(Path.Combine(menuPath, "Sales", "sales.wfv"), "<project database=\"sales.db\" alias=\"SALES\">"
                + "<query name=\"Customers\"><sql>SELECT 1</sql></query><query name=\"Orders\"><sql>SELECT 2</sql></query><report name=\"By country\" /></project>");
            try
            {
                DVUser user = null;
                DriverServiceCollection.WithinSeconds(60, () => user = PortalSignIn.SignIn("PortalWfv", "wfv", "pw", "Projects", menuPath, new[] { "Sales" }));
                // the folder's link to the project, then the project's link to its queries
                string project = Request("Menus/WFVFolder.aspx", "__ma=Sales&__mi=1&__rp=sales.wfv", null, null, user, ProjectPage);
                Assert.Equal("Home - sales|Queries>~/Menus/WFVFolder.aspx?__ma=Sales&__mi=1&__rp=sales.wfv&__t=vision&__it=" + (int)DVFileItemType.fitQueriesFolder
                    + "|Reports>~/Menus/WFVFolder.aspx?__ma=Sales&__mi=1&__rp=sales.wfv&__t=vision&__it=" + (int)DVFileItemType.fitReportsFolder, project);
                string queries = Request("Menus/WFVFolder.aspx", project.Split('|')[1].Split('?')[1], null, null, user, ProjectPage);
                Assert.Equal(new[] { "Customers", "Orders" }, queries.Split('|').Skip(1).Select(l => l.Split('>')[0]));
                Assert.StartsWith("~/Menus/ShowParameters.aspx?", queries.Split('|')[1].Split('>')[1]);

                string missing = Request("Menus/WFVFolder.aspx", "__ma=Sales&__mi=9&__rp=sales.wfv", null, null, user, ProjectPage);
                Assert.StartsWith(PortalSite.Failed + "System.Exception: The menu item is not valid!", missing);
            }
            finally
            {
                Directory.Delete(menuPath, true);
            }
        }

        /// <summary>The project page's first load, its grid bound to its data source as its markup binds it: its title, then each row's link.</summary>
        static void ProjectPage(HttpContext context)
        {
            var page = PortalSite.Page<DVWEB_Menus_WFVFolder>(context);
            var source = PortalSite.Control<ObjectDataSource>(page, "dsMenuItems");
            source.TypeName = "DVWEB.DWMenuItems";
            source.SelectMethod = "GetGridItems";
            var grid = PortalSite.Control<GridView>(page, "gridMenuItems");
            grid.DataSourceID = source.ID;
            PortalSite.Call(page, "Page_PreInit", page, EventArgs.Empty);
            PortalSite.Call(page, "Page_Load", page, EventArgs.Empty);
            context.Response.Write(page.Title + string.Concat(grid.Rows.Cast<GridViewRow>().Select(r => (DWMenuItems.MenuLink)r.DataItem).Select(l => "|" + l.Text + ">" + l.URL)));
        }

        [Fact]
        public void AShortcutLeadsToThePageOfItsFileOrQueryAndAMissingItemIsRefused()
        {
            string menuPath = NewMenuFolder("PortalShortcut", "Sales");
            File.WriteAllText(Path.Combine(menuPath, "Sales", "march.csv"), "a;b");
            File.WriteAllText(Path.Combine(menuPath, "Sales", "sales.wfv"), "<project database=\"sales.db\" alias=\"SALES\">"
                + "<query name=\"Customers\"><sql>SELECT 1</sql></query></project>");
            try
            {
                DVUser user = null;
                DriverServiceCollection.WithinSeconds(60, () => user = PortalSignIn.SignIn("PortalShortcut", "shortcut", "pw", "Shortcuts", menuPath, new[] { "Sales" }));
                Func<string, string> shortcut = query => Request("Display.aspx", query, null, null, user, context =>
                {
                    var page = PortalSite.Page<Display>(context);
                    PortalSite.Call(page, "Page_PreInit", page, EventArgs.Empty);
                    string location = context.Response.RedirectLocation;
                    context.Response.Clear();
                    context.Response.Write(location);
                });
                Assert.Equal("http://127.0.0.1/Menus/Display.aspx?__ma=Sales&__mi=1&__rp=march.csv", shortcut("__ma=Sales&__mi=1&__rp=march.csv"));
                Assert.Equal("http://127.0.0.1/Menus/Display.ashx?__ma=Sales&__mi=1&__rp=march.csv", shortcut("__ma=Sales&__mi=1&__rp=march.csv&__content=1"));
                Assert.Equal("http://127.0.0.1/Menus/ShowParameters.aspx?__ma=Sales&__mi=1&__rp=sales.wfv&__t=vision&__it=" + (int)DVFileItemType.Query + "&__in=Customers&__f=HTML&__x=0",
                    shortcut("__ma=Sales&__mi=1&__rp=sales.wfv&__t=vision&__it=" + (int)DVFileItemType.Query + "&__in=Customers"));
                Assert.StartsWith(PortalSite.Failed + "System.Exception: The menu item is not valid!", shortcut("__ma=Sales&__mi=9&__rp=march.csv"));
            }
            finally
            {
                Directory.Delete(menuPath, true);
            }
        }

        [Fact]
        public void TheViewPageListsTheLanguagesAndFormatsAndKeepsTheLanguageChosen()
        {
            DVUser user = null;
            DriverServiceCollection.WithinSeconds(60, () => user = PortalSignIn.SignIn("__defaultZalviRoCompany", "viewer33", "pw"));
            string view = Request("Parameters/View.aspx", "", null, null, user, context =>
            {
                var page = PortalSite.Page<DVWEB_Parameters_View>(context);
                // the language list's templates, as its markup holds them
                var languages = PortalSite.Control<ListView>(page, "lvLanguages");
                languages.LayoutTemplate = new System.Web.UI.CompiledTemplateBuilder(c => c.Controls.Add(new PlaceHolder { ID = "itemPlaceholder" }));
                languages.ItemTemplate = new System.Web.UI.CompiledTemplateBuilder(c =>
                {
                    var label = new Label { ID = "labLanguage" };
                    label.DataBinding += (sender, e) => label.Text = (string)System.Web.UI.DataBinder.Eval(((ListViewDataItem)label.NamingContainer).DataItem, "Language");
                    c.Controls.Add(label);
                    c.Controls.Add(new ImageButton { ID = "butLanguage" });
                });
                PortalSite.Call(page, "Page_PreInit", page, EventArgs.Empty);
                PortalSite.Call(page, "Page_Load", page, EventArgs.Empty);
                // its data source, as the markup's ObjectDataSource selects it
                languages.DataSource = DWLanguageItems.GetLanguageItems();
                languages.DataBind();
                string shown = string.Join(",", PortalSite.Control<DropDownList>(page, "ddlTheme").Items.Cast<ListItem>().Select(i => i.Value)) + "|"
                    + string.Join(",", PortalSite.Control<DropDownList>(page, "ddlLanguageFormats").Items.Cast<ListItem>().Select(i => i.Value)) + "|"
                    + string.Join(",", languages.Items.Select(i => ((Label)i.FindControl("labLanguage")).Text)) + "|";
                // the French button
                PortalSite.Call(page, "Language_Click", languages.Items[1].FindControl("butLanguage"), EventArgs.Empty);
                string location = context.Response.RedirectLocation;
                context.Response.Clear();
                context.Response.Write(shown + context.Response.Cookies["DVLanguage"].Value + "|" + location);
            });
            Assert.Equal("Default|de-DE,en-GB,en-US,es-ES,fr-FR,it-IT|en-US,fr-FR|fr-FR|http://127.0.0.1/Parameters/View.aspx?refresh=parent", view);
        }

        [Fact]
        public void TheViewPageReachedThroughItsRefreshGoesBackToTheSameAddressWhenTheFormatChanges()
        {
            DVUser user = null;
            DriverServiceCollection.WithinSeconds(60, () => user = PortalSignIn.SignIn("__defaultZalviRoCompany", "viewer41", "pw"));
            // the page as the previous change's refresh left it, then the formats' list set to French
            string location = Request("Parameters/View.aspx", "refresh=parent", null, null, user, context =>
            {
                var page = PortalSite.Page<DVWEB_Parameters_View>(context);
                var formats = PortalSite.Control<DropDownList>(page, "ddlLanguageFormats");
                formats.Items.Add("en-US");
                formats.Items.Add("fr-FR");
                formats.SelectedValue = "fr-FR";
                PortalSite.Call(page, "ddlLanguageFormats_SelectedIndexChanged", page, EventArgs.Empty);
                string redirected = context.Response.RedirectLocation;
                context.Response.Clear();
                context.Response.Write(redirected);
            });
            Assert.Equal("http://127.0.0.1/Parameters/View.aspx?refresh=parent", location);
        }

        [Fact(Skip = "Mono: FileManager (the upload) calls the Driver service as the site's own account (no dvuser header), which the service takes from the Windows identity of the call; under Mono net.tcp carries none and the call only ends at the client's timeout")]
        public void AFileUploadedThroughTheUploadHandlerIsWrittenInTheFolder()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                string menuPath = NewMenuFolder("PortalFiles", "Reports");
                try
                {
                    DVUser user = PortalSignIn.SignIn("PortalFiles", "filer", "pw", "Filers", menuPath, new[] { "Files" });
                    const string boundary = "----zalviro22";
                    byte[] body = System.Text.Encoding.UTF8.GetBytes("--" + boundary + "\r\nContent-Disposition: form-data; name=\"file0\"; filename=\"april.csv\"\r\n"
                        + "Content-Type: text/csv\r\n\r\nc;d\r\n--" + boundary + "--\r\n");
                    string answer = Request("UploadFile.ashx", "__ma=Files&__mi=1", "multipart/form-data; boundary=" + boundary, body, user,
                        context => new UploadFile().ProcessRequest(context));
                    Assert.True(answer.Contains("\"success\":\"1\""), answer);
                    Assert.Equal("c;d", File.ReadAllText(Path.Combine(menuPath, "Reports", "april.csv")));
                }
                finally
                {
                    Directory.Delete(menuPath, true);
                }
            });
        }

        [Fact]
        public void AFavoriteMarkedThroughTheControlMethodsIsListedOnTheFavoritesPageAndNotTwice()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                DVUser user = PortalSignIn.SignIn("__defaultZalviRoCompany", "favuser22", "pw");
                string favorites = Request("Favorites.aspx", "", null, null, user, context =>
                {
                    new ControlMethodsService().MarkPageAsFavorite("Q4 sales", "/Menus/Menu.aspx?__ma=Sales");
                    try { new ControlMethodsService().MarkPageAsFavorite("Q4 sales", "/Menus/Menu.aspx?__ma=Stock"); }
                    catch (System.Exception ex) { context.Response.Write(ex.Message + "|"); }
                    // what the favorites page binds its list to
                    foreach (System.Data.DataRow row in DWHomePageItems.GetHomePageItems().Rows)
                        context.Response.Write(row["Title"] + ">" + row["URL"] + "|");
                });
                Assert.Equal("A favorite with this title already exists.|Q4 sales>/Menus/Menu.aspx?__ma=Sales|", favorites);
            });
        }

        [Fact]
        public void TheColumnsHandlerAnswersTheColumnsOfADdiPathAndItsErrorForAWrongOne()
        {
            // an alias of the engine (its driver in ddix2ddi.ini): the generic driver over a project, configured as DdiTests does
            string dir = NewMenuFolder("PortalColumns", "");
            string name = "PortalColumns" + System.Guid.NewGuid().ToString("N");
            File.WriteAllText(Path.Combine(dir, "sales.xml"), "<project database=\"sales.db\"><query name=\"Customers\"><sql>SELECT id, name FROM customer</sql>"
                + "<column name=\"id\" type=\"long\"/><column name=\"name\" type=\"string\" length=\"20\"/></query></project>");
            var ini = new ZalviRo.Data.Ddi.Common.ReadWriteConfigWithIni(ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.Config.INI);
            ini.WriteProfileString(name, "Projects", "SALES|" + Path.Combine(dir, "sales.xml"));
            ini.WriteProfileString(name, "CachingFeatures", "Zero");
            ini.WriteProfileString(name, "DisableAutomaticImpersonationAccordingToCurrentUser", "1");
            new ZalviRo.Data.Ddi.Common.ReadWriteConfigWithIni("ddix2ddi.ini").WriteProfileString(name, "Provider", typeof(ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.DdiX).FullName);
            try
            {
                DriverServiceCollection.WithinSeconds(60, () =>
                {
                    DVUser user = PortalSignIn.SignIn("__defaultZalviRoCompany", "columns22", "pw");
                    System.Func<string, string> columns = path => Request("Ddi/Columns.ashx/" + name + "." + path, "", null, null, user, context =>
                    {
                        context.Session["IDVWEBPropertiesForCustomAuthentication"] = new Global.PropertiesForCustomAuthentication();   // as Session_Start does
                        new DVWEB.Ddi.Columns().ProcessRequest(context);
                        context.Response.Write("|" + context.Response.StatusCode);
                    });

                    string answer = columns("SALES.Customers");
                    Assert.True(answer.EndsWith("|200"), answer);
                    var listed = Newtonsoft.Json.JsonConvert.DeserializeObject<System.Collections.Generic.Dictionary<string, object>[]>(answer.Substring(0, answer.Length - 4));
                    Assert.Equal(new[] { "\"id\"", "\"name\"" }, listed.Select(c => c["name"].ToString()));   // as the driver names them
                    Assert.Equal(new[] { "System.Int32", "System.String" }, listed.Select(c => c["DataType"].ToString()));

                    string wrong = columns("SALES.Suppliers");
                    Assert.StartsWith("Error reading columns: ", wrong);
                    Assert.EndsWith("|500", wrong);
                });
            }
            finally
            {
                var sections = new ZalviRo.Configuration.Common.Ini();
                foreach (string file in new[] { ZalviRo.RENRINO.Builder.Client.Data.Ddi.IDdi.Config.INI, "ddix2ddi.ini" })
                {
                    sections.RemoveSection(name, file);
                    if (sections.ReadSections(file).Length == 0)
                        File.Delete(Path.Combine(sections.PrivatePath, file));
                }
                Directory.Delete(dir, true);
            }
        }

        [Fact(Skip = "Mono: /Ddi/Aliases.ashx calls the Driver service as the site's own account (no dvuser header), which the service takes from the Windows identity of the call; under Mono net.tcp carries none and the call only ends at the client's timeout")]
        public void TheAliasesHandlerListsTheDriverAliasesOfTheUsersGroups()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                DVUser user = PortalSignIn.SignIn("__defaultZalviRoCompany", "ddiuser22", "pw", "Ddi22");
                using (var groups = new ZalviroGroupsManagement())
                {
                    groups.InitConnection("admin", "ddi22");
                    groups.AddDDIPathToGroup("__defaultZalviRoCompany", "Ddi22", "SALESDB", "/sales");
                    groups.AddDDIPathToGroup("__defaultZalviRoCompany", "Ddi22", "STOCKDB", "/stock");
                }
                string aliases = Request("Ddi/Aliases.ashx", "", null, null, user, context => new DVWEB.Ddi.Aliases().ProcessRequest(context));
                Assert.True(aliases.StartsWith("["), aliases);
                Assert.Equal(new[] { "SALESDB", "STOCKDB" }, Newtonsoft.Json.JsonConvert.DeserializeObject<string[]>(aliases).OrderBy(a => a));
            });
        }
    }
}
