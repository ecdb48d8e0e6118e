using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using DVBLL;
using DVWEB;
using Xunit;
using ZalviRo.Driver.Interop.Secure;
using ZalviRoMenu = ZalviRo.Driver.WCF.MenuBuilder.ZalviRoMenu;
using ZalviRoMenuItem = ZalviRo.Driver.WCF.MenuBuilder.ZalviRoMenuItem;
using _MenuItemType = ZalviRo.Driver.WCF.MenuBuilder._MenuItemType;
using IMenuBuilderManager = ZalviRo.Driver.WCF.MenuBuilder.IMenuBuilderManager;

namespace Backend.Tests
{
    /// <summary>The portal's security administration (DVBLL.DVSecure) through 070's client and the Driver service.</summary>
    [Collection("Driver service")]
    public class PortalAdminTests
    {
        /// <summary>(administrator: the user is put in the company's group of administrators)</summary>
        private static DVUser SignIn(string company, string user, string password, bool administrator = false)
        {
            using (var companies = new ZalviroCompaniesManagement())
            using (var users = new ZalviroUsersManagement())
            {
                companies.InitConnection("admin", "a1");
                users.InitConnection("admin", "a1");
                if (!companies.GetCompanies().Any(c => c.CompanyName == company))
                    companies.AddNewCompany(company, true);
                users.AddNewUser(company, user, user, password, true, false, false);
            }
            if (administrator)
                using (var groups = new ZalviroGroupsManagement())
                using (var links = new ZalviroUsersGroupsManagement())
                {
                    groups.InitConnection("admin", "a1");
                    links.InitConnection("admin", "a1");
                    groups.AddNewGroup(company, "Administrators", true, true, "administrators");
                    links.AddUserToGroup(company, "Administrators", user);
                }
            return new DVUser(20, user, "127.0.0.1", password, "s-" + company, "a2", DVSecurity.AuthMode.ZALVIRO, company);
        }

        [Fact]
        public void AnAdministratorCreatesAUserAndAGroupGivesARightAndAPlainUserLosesAndGainsAMenu()
        {
            const string co = "Admin24";
            DVUser admin = SignIn(co, "boss", "b0ss-pwd");
            using (var rights = new ZalviroRightsManagement())
            {
                rights.InitConnection("admin", "a1");
                rights.AddNewRight(co, "Publish24", "publishing", "[*]");   // description, then the resource types in brackets
            }

            DVSecure.AddNewUser(admin, co, "plain", "Plain", "pl41n-pwd", true, false, false);
            DVSecure.AddNewGroup(admin, co, "Sales", "sales people", true, false);
            DVSecure.UpdateUserGroups(admin, co, "plain", new[] { "Sales" });
            DVSecure.UpdateUserRights(admin, co, "plain", new[] { new ZalviRoRight { RightName = "Publish24", Action = "Allow", Resources = new[] { "*" } } });
            int menuID = DVSecure.AddNewMenu(admin, co, "Reports", "/menus/reports.wmu");
            DVSecure.UpdateGroupMenus(admin, co, "Sales", new[] { "Reports" });

            Assert.Contains("plain", DVSecure.GetSecureUsers(admin, co).Select(u => u.UserID));
            Assert.Equal(new[] { "plain" }, DVSecure.GetSecureGroupUsers(admin, co, "Sales"));
            Assert.Equal("Allow", DVSecure.GetSecureUserRights(admin, co, "plain").Single(r => r.RightName == "Publish24").Action);
            Assert.Equal(new[] { "Reports" }, DVSecure.GetSecureGroupsMenus(admin, co, DVSecure.GetSecureUserGroups(admin, co, "plain")).Select(m => m.MenuAlias));

            DVSecure.UpdateUserGroups(admin, co, "plain", new string[0]);
            Assert.Empty(DVSecure.GetSecureGroupsMenus(admin, co, DVSecure.GetSecureUserGroups(admin, co, "plain")));
            DVSecure.UpdateUserGroups(admin, co, "plain", new[] { "Sales" });
            Assert.Equal(new[] { menuID }, DVSecure.GetSecureGroupsMenus(admin, co, DVSecure.GetSecureUserGroups(admin, co, "plain")).Select(m => m.MenuID));
            DVSecure.ApplySecurity(admin);   // the engine's data files follow the security database
        }

        private static string Request(string page, DVUser user, Action<HttpContext> run)
        {
            return PortalSite.Request(page, "", user, run);
        }

        [Fact]
        public void AnRssFeedAddedByTheAdministratorIsReadFromTheRssHandler()
        {
            DVUser admin = SignIn("__defaultZalviRoCompany", "rssboss", "r55-pwd");
            string rss = Request("RSS.ashx", admin, context =>
            {
                int id = DWRSSItems.InsertRSS(new JSRSSItem { pubdate = "2026-12-01 09:30", title = "Q4 closing", description = "the closing dates", link = "http://127.0.0.1/q4", imageurl = "", category = "finance", groups = "" });
                if (!DWRSSItems.GetAllRSSItems().Rows.Cast<System.Data.DataRow>().Any(r => (int)r["RssID"] == id)) throw new InvalidOperationException("not added");
                new RSS().ProcessRequest(context);
            });
            Assert.Contains("<title>Q4 closing</title>", rss);
            Assert.Contains("<link>http://127.0.0.1/q4</link>", rss);
        }

        [Fact]
        public void AnRssFeedOpensItsLinkThroughTheOpenRssHandlerAndAnotherAddressIsNotOpened()
        {
            DVUser reader = SignIn("__defaultZalviRoCompany", "rssreader", "r55-pwd");
            string opened = Request("openRss.ashx", reader, PortalSite.Calling(typeof(PortalAdminTests), nameof(OpenFeed)));
            Assert.Equal("http://127.0.0.1/q5 -", opened);
        }

        /// <summary>A feed added, then its link asked of /openRss.ashx as RSSFeedsControl links it, and another address with its id.</summary>
        static void OpenFeed(HttpContext context)
        {
            int id = DWRSSItems.InsertRSS(new JSRSSItem { pubdate = DateTime.Now.AddYears(50).ToString("yyyy-MM-dd HH:mm:ss"), title = "Q5 closing", description = "the closing dates", link = "http://127.0.0.1/q5", imageurl = "", category = "finance", groups = "" });
            var opened = new System.Collections.Generic.List<string>();
            foreach (string url in new[] { "http://127.0.0.1/q5", "http://127.0.0.1/elsewhere" })
            {
                var response = new HttpResponse(new StringWriter());
                try { new openRss().ProcessRequest(new HttpContext(new HttpRequest("", "http://127.0.0.1/openRss.ashx", "url=" + HttpUtility.UrlEncode(url) + "&rssId=" + id), response)); }
                catch (System.Threading.ThreadAbortException) { System.Threading.Thread.ResetAbort(); }
                opened.Add(response.RedirectLocation ?? "-");
            }
            context.Response.Write(string.Join(" ", opened));
        }

        /// <summary>The password control's own OK: the old password, the new one typed twice.</summary>
        private static void ChangePassword(string oldPwd, string newPwd)
        {
            var control = new ChangePwdControl();
            Action<string, object> set = (name, value) => typeof(ChangePwdControl).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(control, value);
            set("txtOldPwd", new TextBox { Text = oldPwd });
            set("txtNewPwd", new TextBox { Text = newPwd });
            set("txtConfirmNewPwd", new TextBox { Text = newPwd });
            set("labError", new ZalviRo.Web.UI.Controls.HighlightLabel());
            set("butChangePwd", new ZalviRo.Web.UI.Controls.ModernButton());
            set("panNewPassword", new Panel());
            typeof(ChangePwdControl).GetMethod("OK_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { control, EventArgs.Empty });
        }

        private static bool SignsIn(string user, string password)
        {
            return new DVUser(20, user, "127.0.0.1", password, "s-" + password, "a4", DVSecurity.AuthMode.ZALVIRO, string.Empty).User != null;
        }

        [Fact]
        public void APasswordChangeRefusesAnEmptyOrTooShortPasswordAndChangesAGoodOne()
        {
            using (var users = new ZalviroUsersManagement())
            {
                users.InitConnection("admin", "a1");
                users.AddNewUser(string.Empty, "pwduser", "Pwd", "old-pwd1", true, false, false);
            }
            DVUser user = new DVUser(20, "pwduser", "127.0.0.1", "old-pwd1", "s-pwd", "a3", DVSecurity.AuthMode.ZALVIRO, string.Empty);
            string empty, tooShort, good;
            // the engine's folder, where the control finds chgpwd.exe: here the tests' own (stubs/chgpwd is built there)
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\DataSet\General"))
            {
                object before = key.GetValue("Installation Path");
                key.SetValue("Installation Path", AppDomain.CurrentDomain.BaseDirectory);
                key.Flush();
                try
                {
                    empty = Request("Parameters/Identification.aspx", user, context => ChangePassword("old-pwd1", ""));
                    tooShort = Request("Parameters/Identification.aspx", user, context => ChangePassword("old-pwd1", "abc"));
                    Assert.True(SignsIn("pwduser", "old-pwd1"));
                    good = Request("Parameters/Identification.aspx", user, context => ChangePassword("old-pwd1", "n3w-pwd9"));
                }
                finally
                {
                    if (before == null) key.DeleteValue("Installation Path");
                    else key.SetValue("Installation Path", before);
                }
            }
            Assert.Equal(string.Empty, empty);
            Assert.Contains("The new password is too short", tooShort);
            Assert.Equal(string.Empty, good);
            Assert.False(SignsIn("pwduser", "old-pwd1"));
            Assert.True(SignsIn("pwduser", "n3w-pwd9"));
        }

        [Fact]
        public void ADataSourceLoginAddedOnTheIdentificationPageIsReadBack()
        {
            using (var users = new ZalviroUsersManagement())
            {
                users.InitConnection("admin", "a1");
                users.AddNewUser(string.Empty, "dsuser", "Ds", "d5-pwd12", true, false, false);
            }
            DVUser user = new DVUser(20, "dsuser", "127.0.0.1", "d5-pwd12", "s-ds", "a5", DVSecurity.AuthMode.ZALVIRO, string.Empty);
            string shown = null;
            DriverServiceCollection.WithinSeconds(60, () => shown = Request("Parameters/Identification.aspx", user, context =>
            {
                // the logins control's Add, with the new login typed in its item control
                var item = new DataSourceLoginItemControl();
                Action<object, string, object> set = (o, name, value) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
                set(item, "ddlDataSource", new DropDownList());
                set(item, "txtUserID", new TextBox { Text = "sales-reader" });
                set(item, "txtPassword", new TextBox { Text = "r34der" });
                item.DataSource = "Sales DB";
                var control = new DataSourceLoginsControl();
                set(control, "DataSourceLoginItemControl1", item);
                set(control, "labError", new ZalviRo.Web.UI.Controls.HighlightLabel());
                set(control, "gridDataSourceLogins", new ZalviRo.Web.UI.Controls.GridView());
                typeof(DataSourceLoginsControl).GetMethod("Add_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { control, EventArgs.Empty });
                context.Response.Write(string.Join(";", DWDataSourceLoginItems.GetDataSourceLoginItems().Select(l => l.DataSource + "=" + l.UserID)));
            }));
            Assert.True(shown == "Sales DB=sales-reader", shown);
        }

        [Fact]
        public void TheSecurityPagesWebMethodsCreateAUser()
        {
            DVUser admin = SignIn("Secure24", "secboss", "s3c-pwd", true);
            string shown = null;
            DriverServiceCollection.WithinSeconds(60, () => shown = Request("Secure/Secure.aspx", admin, context =>
            {
                // as the page's script does: a new user's form, filled in, then saved as a new user
                SecureUserInfos infos = DVWEB_Secure_Secure.GetNewUserInfos("Secure24");
                infos.UserName = "webuser";
                infos.UserLastName = "Web User";
                infos.UserPassword = "w3b-pwd1";
                DVWEB_Secure_Secure.UpdateUserInfos("Secure24", string.Empty, infos, true, false);
                context.Response.Write(DVWEB_Secure_Secure.GetUserInfos("Secure24", "webuser").UserLastName);
            }));
            Assert.True(shown == "Web User", shown);
            Assert.Contains("webuser", DVSecure.GetSecureUsers(admin, "Secure24").Select(u => u.UserID));
        }

        /// <summary>A menu item of the builder's page script: a folder, or a query of a project.</summary>
        private static ZalviRoMenuItem BuilderItem(long id, string text, string project = null, string query = null, params ZalviRoMenuItem[] items)
        {
            return new ZalviRoMenuItem { ItemID = id, Alias = text, bVisible = true, customIco = "", ItemType = project == null ? _MenuItemType.Folder : _MenuItemType.Query,
                WFVProject = project, QueryOrReportName = query, OutputFormats = new ZalviRo.Driver.WCF.MenuBuilder.ZalviRoOutputFormat[0], subItems = items.ToList() };
        }

        // the site's domain gets only what crosses it: the folder of the menus built is a fixed one
        private static readonly string MenuBuilderFolder = Path.Combine(Path.GetTempPath(), "MenuBuilder24");

        [Fact]
        public void AMenuBuiltAndSavedInTheMenuBuilderIsShownInTheMenuTree()
        {
            const string co = "Builder24";
            DVUser builder = SignIn(co, "mbboss", "mb-pwd1", true);
            string folder = MenuBuilderFolder;
            Directory.CreateDirectory(folder);
            // the product's temp folder (zalviro.webportal.tempfolder), where the service writes the menu's XML: the installer makes it
            string temp = new ZalviRo.Configuration.Common.Settings().GetProperty("zalviro.webportal.tempfolder");
            bool made = !Directory.Exists(temp);
            Directory.CreateDirectory(temp);
            string saved = null, tree = null;
            try
            {
                DriverServiceCollection.WithinSeconds(60, () => saved = Request("Secure/MenuBuilder.aspx", builder, context =>
                {
                    // as the builder's script does: take the menu's lock, save the menu built, give the lock back
                    string wmu = Path.Combine(MenuBuilderFolder, "sales");
                    DVWEB_Secure_MenuBuilder.SetWebMenuLock(wmu + ".wmu", false);
                    var menu = new ZalviRoMenu { NextItemID = 4, RootItem = BuilderItem(0, "", null, null,
                        BuilderItem(1, "Sales", null, null, BuilderItem(2, "Customers", Path.Combine(MenuBuilderFolder, "sales.prj"), "Customers")), BuilderItem(3, "Stock")) };
                    // the WebMethod SaveWebMenu hands the menu on through 070's menu-builder client, which sends no dvuser header
                    // (the service then takes the site's Windows account, which Mono's net.tcp does not carry): the same call to the
                    // service's endpoint, with the signed-in user's header
                    string file = wmu + ".wmu";
                    using (var menuBuilder = DriverServiceTests.Open<IMenuBuilderManager>("MenuBuilderManagement", "mbboss", "t-mb"))
                        menuBuilder.Service.SaveWebMenu(menu, file);
                    DVWEB_Secure_MenuBuilder.RemoveLockWebMenu(wmu + ".wmu");
                    context.Response.Write(file);
                }));
                Assert.True(File.Exists(saved), saved);

                // the security page adds the menu file as a menu; signed in again, the administrator sees its folders in the start page's tree
                DVSecure.AddNewMenu(builder, co, "SalesWeb", saved);
                DVUser user = new DVUser(20, "mbboss", "127.0.0.1", "mb-pwd1", "s-" + co, "t-mb2", DVSecurity.AuthMode.ZALVIRO, co);
                DriverServiceCollection.WithinSeconds(60, () => tree = Request("Default.aspx", user, context =>
                {
                    var page = new Default();
                    var treeView = new TreeView();
                    typeof(Default).GetField("treeMenuItems", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, treeView);
                    typeof(Default).GetMethod("LoadTreeMenuItems", BindingFlags.NonPublic | BindingFlags.Instance, null, Type.EmptyTypes, null).Invoke(page, null);
                    // a menu's node opened, as the tree loads its items
                    TreeNode node = treeView.Nodes[0];
                    typeof(Default).GetMethod("LoadTreeMenuItems", BindingFlags.NonPublic | BindingFlags.Instance, null, new[] { typeof(DVMenu), typeof(DVMenuFolderItem), typeof(TreeNode) }, null)
                        .Invoke(page, new object[] { DWState.DVUser.DVMenus[0], null, node });
                    context.Response.Write(node.Text + ":" + string.Join(",", node.ChildNodes.Cast<TreeNode>().Select(n => n.Text)));
                }));
                Assert.Equal("SalesWeb:Sales,Stock", tree);
            }
            finally
            {
                Directory.Delete(folder, true);
                if (made) Directory.Delete(temp);
            }
        }

        [Fact]
        public void TheSupportPageShowsTheSupportPartnerOfTheNewsFeed()
        {
            DVUser admin = SignIn("Support24", "supboss", "sup-pwd1", true);
            using (var feed = new SoapServiceFixture())
            {
                // the site's endpoint of the maker's news feed, at its stand-in
                var client = new System.Xml.Linq.XElement("system.serviceModel", new System.Xml.Linq.XElement("client", new System.Xml.Linq.XElement("endpoint",
                    new System.Xml.Linq.XAttribute("name", "DorveTia.NewsFeedSoap"), new System.Xml.Linq.XAttribute("address", "http://127.0.0.1:" + feed.Port + "/NewsFeed.asmx"),
                    new System.Xml.Linq.XAttribute("binding", "basicHttpBinding"), new System.Xml.Linq.XAttribute("contract", "DorveTia.NewsFeedSoap"))));
                string shown = PortalOAuth2Tests.Site<SupportHost, string>(new System.Collections.Generic.Dictionary<string, string>(), host => host.Support(admin), client);
                Assert.True(shown.StartsWith("Local Support|"), shown);
            }
        }

        /// <summary>
        /// The page of the request as the site runs it (behind the sign-in's licence check): the controls of its markup,
        /// under the master page that holds ScriptManager1, its Page_ handlers wired as AutoEventWireup wires them, then
        /// its PreInit (where it checks the user's rights), Load and PreRender.
        /// </summary>
        static T Open<T>(HttpContext context) where T : Page, new()
        {
            var page = new T();
            typeof(Page).GetMethod("SetContext", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { context });
            SupportHost.MakeControls(page);
            var master = new DVWEB_MasterPageView();
            master.Controls.Add(new ScriptManager { ID = "ScriptManager1" });
            page.MasterPageFile = "~/MasterPageView.master";
            typeof(Page).GetField("masterPage", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, master);
            foreach (string e in new[] { "PreInit", "Load" })
            {
                MethodInfo handler = typeof(T).GetMethod("Page_" + e, BindingFlags.NonPublic | BindingFlags.Instance);
                if (handler != null)
                    typeof(T).GetEvent(e).AddEventHandler(page, Delegate.CreateDelegate(typeof(EventHandler), page, handler));
            }
            try
            {
                foreach (string step in new[] { "OnPreInit", "OnLoad", "OnPreRender" })
                    typeof(Page).GetMethod(step, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { EventArgs.Empty });
            }
            catch (TargetInvocationException ex)
            {
                ExceptionDispatchInfo.Capture(ex.InnerException).Throw();
            }
            return page;
        }

        static T Control<T>(Page page, string name)
        {
            return (T)page.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
        }

        /// <summary>The page opened again for the user given: the status of the error it refuses him with.</summary>
        static void OpenedBy<T>(HttpContext context, DVUser user) where T : Page, new()
        {
            context.Session[DWState._DVUser] = user;
            try { Open<T>(context); context.Response.Write("|opened"); }
            catch (HttpException ex) { context.Response.Write("|" + ex.GetHttpCode()); }
        }

        static void ConnectedUsers(HttpContext context, DVUser plain)
        {
            var page = Open<DVWEB.Parameters.Admin>(context);
            // the grid's data source, as Parameters/Admin.aspx declares it
            var source = Control<ObjectDataSource>(page, "dsDWUsers");
            source.TypeName = "DVWEB.DWUsers";
            source.SelectMethod = "GetAllUsers";
            var users = (System.Data.DataView)source.Select();
            context.Response.Write(Control<ZalviRo.Web.UI.Controls.HighlightLabel>(page, "labLicenseInfo").Text + "|"
                + string.Join(",", users.Table.Columns.Cast<System.Data.DataColumn>().Select(c => c.ColumnName)) + "=" + users.Count);
            OpenedBy<DVWEB.Parameters.Admin>(context, plain);
        }

        [Fact]
        public void TheConnectedUsersPageShowsTheLicenceCountsAndItsUsersToAManagerOnly()
        {
            DVUser admin = SignIn("Users33", "usrboss", "usr-pwd1", true);
            DVUser plain = SignIn("Users33", "usrplain", "usr-pwd2");
            string shown = PortalSite.Request("Parameters/Admin.aspx", "", admin, PortalSite.Calling(typeof(PortalAdminTests), nameof(ConnectedUsers), plain));
            // the licence stand-in holds no licence: none counted, granted or connected
            Assert.Equal("0 / 0 CAL(s)<br/>0 / 0 Concurrent(s) <br/>|License,Product,Name,IP,Lifetime=0|403", shown);
        }

        static void ParametersLinks(HttpContext context, DVUser plain)
        {
            Func<Page, string> rows = page => string.Join(",", new[] { "trUsers", "trSecure", "trMenuBuilder" }.Where(row => Control<HtmlTableRow>(page, row).Visible));
            context.Response.Write(rows(Open<DVWEB_Parameters_Parameters>(context)));
            context.Session[DWState._DVUser] = plain;
            context.Response.Write("|" + rows(Open<DVWEB_Parameters_Parameters>(context)));
        }

        [Fact]
        public void TheParametersPageLinksTheAdministrationPagesForAnAdministratorOnly()
        {
            DVUser admin = SignIn("Params33", "prmboss", "prm-pwd1", true);
            DVUser plain = SignIn("Params33", "prmplain", "prm-pwd2");
            Assert.Equal("trUsers,trSecure,trMenuBuilder|", PortalSite.Request("Parameters/Parameters.aspx", "", admin,
                PortalSite.Calling(typeof(PortalAdminTests), nameof(ParametersLinks), plain)));
        }

        static void HomePagesListed(HttpContext context)
        {
            DVWEB.Parameters.HomePages.SaveFavorites(new[] {
                new JSHomePageItem { title = "Sales", link = "http://127.0.0.1/sales", target = "_blank", display = true, thumbnail = "" },
                new JSHomePageItem { title = "Stock", link = "http://127.0.0.1/stock", target = "_self", display = true, thumbnail = "" } });
            string refused = null;
            try
            {
                DVWEB.Parameters.HomePages.SaveFavorites(new[] { new JSHomePageItem { title = "Big", link = "http://127.0.0.1/big", target = "_self", display = true,
                    thumbnail = "data:image/png;base64," + Convert.ToBase64String(new byte[102401]) } });
            }
            catch (Exception ex) { refused = ex.Message; }
            var page = Open<DVWEB.Parameters.HomePages>(context);
            var favorites = Control<Repeater>(page, "rptFavorites");
            context.Response.Write(string.Join(",", ((System.Data.DataTable)favorites.DataSource).Rows.Cast<System.Data.DataRow>().Select(r => r["Title"] + "=" + r["URL"]))
                + "|" + favorites.Items.Count + "|" + Control<DropDownList>(page, "ddlTargetList").Items.Count + "|" + refused);
        }

        [Fact]
        public void TheHomePagesPageListsTheFavoritesSavedAndRefusesATooBigThumbnail()
        {
            DVUser user = SignIn("__defaultZalviRoCompany", "homeuser33", "hm-pwd1");
            Assert.Equal("Sales=http://127.0.0.1/sales,Stock=http://127.0.0.1/stock|2|3|Thumbnail is too big!",
                PortalSite.Request("Parameters/HomePages.aspx", "", user, PortalSite.Calling(typeof(PortalAdminTests), nameof(HomePagesListed))));
        }

        static void RssItemsListed(HttpContext context, DVUser plain)
        {
            // the page's WebMethod takes the date as the user's culture writes it
            DVWEB_Publish_EditRSS.AddRSSItem(new JSRSSItem { pubdate = "12/2/2026 8:00 AM", title = "Budget 33", description = "the budget", link = "http://127.0.0.1/budget", imageurl = "", category = "finance", groups = "" });
            DVWEB_Publish_EditRSS.AddRSSItem(new JSRSSItem { pubdate = "12/3/2026 4:30 PM", title = "Audit 33", description = "the audit", link = "http://127.0.0.1/audit", imageurl = "", category = "finance", groups = "" });
            var page = Open<DVWEB_Publish_EditRSS>(context);
            var feeds = Control<Repeater>(page, "rptRSS");
            context.Response.Write(string.Join(",", ((System.Data.DataTable)feeds.DataSource).Rows.Cast<System.Data.DataRow>().Where(r => ((string)r["Title"]).EndsWith(" 33"))
                .OrderBy(r => r["Title"]).Select(r => r["Title"] + "@" + ((DateTime)r["Pubdate"]).ToString("yyyy-MM-dd HH:mm"))) + "|" + (feeds.Items.Count == ((System.Data.DataTable)feeds.DataSource).Rows.Count));
            OpenedBy<DVWEB_Publish_EditRSS>(context, plain);
        }

        [Fact]
        public void TheRssEditingPageListsTheFeedsAddedToAFlowsManagerOnly()
        {
            DVUser admin = SignIn("__defaultZalviRoCompany", "rssedit33", "rss-pwd1", true);
            DVUser plain = SignIn("__defaultZalviRoCompany", "rssplain33", "rss-pwd2");
            string shown = PortalSite.Request("Publish/EditRSS.aspx", "", admin, PortalSite.Calling(typeof(PortalAdminTests), nameof(RssItemsListed), plain));
            Assert.True(shown == "Audit 33@2026-12-03 16:30,Budget 33@2026-12-02 08:00|True|403", shown);
        }

        static void FlowsOpened(HttpContext context, DVUser plain)
        {
            context.Response.Write(Open<DVWEB_Publish_Flows>(context).Title);
            OpenedBy<DVWEB_Publish_Flows>(context, plain);
        }

        [Fact]
        public void TheFlowsPageOpensForAFlowsManagerOnly()
        {
            DVUser admin = SignIn("Flows33", "flwboss", "flw-pwd1", true);
            DVUser plain = SignIn("Flows33", "flwplain", "flw-pwd2");
            Assert.Equal("Home - Publish|403", PortalSite.Request("Publish/Flows.aspx", "", admin, PortalSite.Calling(typeof(PortalAdminTests), nameof(FlowsOpened), plain)));
        }

        [Fact]
        public void TheUserEditorKeepsAUsersRightsLoginsAndPropertiesInItsViewState()
        {
            Func<string, MethodInfo> method = name => typeof(System.Web.UI.Control).GetMethod(name, BindingFlags.NonPublic | BindingFlags.Instance);
            var editor = new SecureUserEditor();
            method("TrackViewState").Invoke(editor, null);
            editor.UserRights = new System.Collections.Generic.List<SecureRight> { new SecureRight("Export") };
            editor.UserLogins = new System.Collections.Generic.List<SecureDSLogin> { new SecureDSLogin { DataSource = "Sales DB" } };
            editor.UserProperties = new System.Collections.Generic.List<SecureProperty> { new SecureProperty() };
            string saved = new ObjectStateFormatter().Serialize(method("SaveViewState").Invoke(editor, null));   // as the page saves it

            var back = new SecureUserEditor();
            method("LoadViewState").Invoke(back, new[] { new ObjectStateFormatter().Deserialize(saved) });
            Assert.Equal("Export", back.UserRights.Single().RightName);
            Assert.Equal("Sales DB", back.UserLogins.Single().DataSource);
            Assert.Single(back.UserProperties);
        }

        public class SupportHost : MarshalByRefObject
        {
            /// <summary>The controls of a page or user control (and of its user controls), as its markup makes them.</summary>
            internal static void MakeControls(System.Web.UI.Control control)
            {
                foreach (FieldInfo field in control.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => typeof(System.Web.UI.Control).IsAssignableFrom(f.FieldType)))
                {
                    var child = (System.Web.UI.Control)Activator.CreateInstance(field.FieldType);
                    field.SetValue(control, child);
                    if (child is System.Web.UI.UserControl) MakeControls(child);
                }
            }

            /// <summary>The site started (its news-feed refresh), an administrator asks /Support.aspx: the company and address shown.</summary>
            public string Support(DVUser admin)
            {
                var context = new HttpContext(new System.Web.Hosting.SimpleWorkerRequest("Support.aspx", "", new StringWriter()));
                SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s24", new SessionStateItemCollection(),
                    new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                context.Session[DWState._DVUser] = admin;
                HttpContext.Current = context;
                Global.NewsFeedCache.StartUpdateThread();
                for (int i = 0; i < 200 && string.IsNullOrEmpty(Global.NewsFeedCache.GetSupportInfo().Company); i++)
                    System.Threading.Thread.Sleep(100);
                var page = new Support();
                MakeControls(page);
                typeof(Support).GetMethod("Page_Load", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { page, EventArgs.Empty });
                Global.NewsFeedCache.StopUpdateThread();   // as the site ends
                Func<string, string> text = name => ((System.Web.UI.ITextControl)typeof(Support).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page)).Text;
                return text("labCompanyZalviRo") + "|" + text("labAddressZalviRo");
            }
        }
    }
}
