using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using Xunit;
using Stubs.PowerBIService;
using ZalviRo.Driver.Interop.Secure;

namespace Backend.Tests
{
    /// <summary>
    /// The portal's Power BI pages, in the site's own domain (PortalOAuth2Tests.Site), against the Power BI
    /// and Azure sign-in stand-ins: a portal user signs in to Power BI with a device code, then the pages use his token.
    /// </summary>
    [Collection("Driver service")]
    public class PortalPowerBITests : IDisposable
    {
        readonly PowerBIService _service = new PowerBIService();
        // no company: the secure-helper stand-in keeps the data-source logins (the Power BI refresh token) there
        readonly string _company = string.Empty;
        readonly string _user = "ann" + Guid.NewGuid().ToString("N").Substring(0, 8);
        readonly string _database = Path.Combine(Path.GetTempPath(), "CnDBAI.pbi." + Guid.NewGuid().ToString("N") + ".db");

        public PortalPowerBITests()
        {
            _service.SignIn.AddUser("ann@example.com", "secret");
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                using (var users = new ZalviroUsersManagement())
                {
                    users.InitConnection("admin", "p1");
                    users.AddNewUser(_company, _user, "Ann", "pw", true, false, false);
                }
            });
        }

        public void Dispose()
        {
            _service.Dispose();
            File.Delete(_database);
        }

        Dictionary<string, string> Settings() => new Dictionary<string, string>
        {
            ["AzureAuthorizeEndpoint"] = _service.AuthorityUrl + "{0}/oauth2/v2.0/authorize",
            ["AzureDeviceAuthorizeEndpoint"] = _service.AuthorityUrl + "{0}/oauth2/v2.0/devicecode",
            ["AzureTokenEndpoint"] = _service.AuthorityUrl + "{0}/oauth2/v2.0/token",
            ["PowerBIApiUrl"] = _service.ApiUrl,
            ["PowerBIAuthorityUrl"] = _service.AuthorityUrl,
        };

        /// <summary>
        /// The site's security database, as the security-server stand-in reads it (its model parameters: none here, so
        /// the users take the default Power BI data source), over the library's SQLite configuration.
        /// </summary>
        XElement[] Database() => new[]
        {
            XElement.Parse("<configSections><section name=\"entityFramework\" type=\"System.Data.Entity.Internal.ConfigFile.EntityFrameworkSection, EntityFramework, Version=6.0.0.0, Culture=neutral, PublicKeyToken=b77a5c561934e089\" /></configSections>"),
            new XElement("connectionStrings", new XElement("add", new XAttribute("name", "CnDBAIEntities"), new XAttribute("providerName", "System.Data.SQLite.EF6"),
                new XAttribute("connectionString", "Data Source=" + _database))),
            XElement.Parse("<entityFramework codeConfigurationType=\"ZalviRo.MS.OData.OrmCache.CnDODataDbConfiguration, ZalviRo\" />"),
            XElement.Parse("<system.data><DbProviderFactories><remove invariant=\"System.Data.SQLite\" /><add name=\"SQLite\" invariant=\"System.Data.SQLite\" description=\"SQLite\" type=\"System.Data.SQLite.SQLiteFactory, System.Data.SQLite\" /></DbProviderFactories></system.data>"),
        };

        static string Pbix => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "WebFormsTest1.pbix");

        /// <summary>The device sign-in of the DeviceLogin page: the user enters the code shown at the sign-in service.</summary>
        string DeviceSignIn(SiteHost host)
        {
            string code = (string)JObject.Parse(host.GetDeviceCode(_company, _user))["UserCode"];
            Assert.True(_service.SignIn.ApproveDevice(code, "ann@example.com"));
            return (string)JObject.Parse(host.CheckLoginStatus())["Status"];
        }

        [Fact]
        public void DeviceLoginCompletesAndTheTestPageListsTheUploadedReport()
        {
            var result = PortalOAuth2Tests.Site<SiteHost, string[]>(Settings(), host => new[] { DeviceSignIn(host), host.UsePBIApi(Pbix) }, Database());
            Assert.Equal("success", result[0]);
            string page = result[1];
            Assert.DoesNotContain("Error:", page);
            Assert.Contains("WebFormsTest1", page.Substring(page.IndexOf("GetDatasets() 2")));
            Assert.Single(_service.Uploads);
        }

        [Fact]
        public void ARefusedDeviceCodeGivesFailureAndNoToken()
        {
            var result = PortalOAuth2Tests.Site<SiteHost, string[]>(Settings(), host =>
            {
                host.GetDeviceCode(_company, _user);
                return new[] { host.CheckLoginStatus("expired" + Guid.NewGuid().ToString("N")), host.UsePBIApi(Pbix) };
            }, Database());
            Assert.Equal("failure", (string)JObject.Parse(result[0])["Status"]);
            Assert.Contains("Error:", result[1]);
            Assert.Empty(_service.Uploads);
        }

        // The user's group gets a menu over each folder, named "Reports" + its index + the user.
        private void GiveMenus(string connection, params string[] menuPaths)
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                using (var groups = new ZalviroGroupsManagement())
                using (var links = new ZalviroUsersGroupsManagement())
                using (var menus = new ZalviroMenusManagement())
                {
                    groups.InitConnection("admin", connection);
                    links.InitConnection("admin", connection);
                    menus.InitConnection("admin", connection);
                    groups.AddNewGroup(_company, "Viewers" + _user, true, false, "Viewers");
                    links.AddUserToGroup(_company, "Viewers" + _user, _user);
                    for (int i = 0; i < menuPaths.Length; i++)
                    {
                        menus.AddNewMenu(_company, "Reports" + i + _user, menuPaths[i], 0);
                        groups.AddMenuToGroup(_company, "Viewers" + _user, "Reports" + i + _user);
                    }
                }
            });
        }

        [Fact]
        public void ShowPBIReportUploadsTheFileOfTheMenuAndGivesItsEmbedData()
        {
            string menuPath = Path.Combine(Path.GetTempPath(), "PbiMenu" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(menuPath);
            Directory.CreateDirectory(Path.Combine(menuPath, "Reports"));
            File.Copy(Pbix, Path.Combine(menuPath, "Reports", "Sales.pbix"));
            try
            {
                GiveMenus("p2", menuPath);
                Dictionary<string, string> missing = null;
                var result = PortalOAuth2Tests.Site<SiteHost, Dictionary<string, string>>(Settings(), host =>
                {
                    Assert.Equal("success", DeviceSignIn(host));
                    missing = host.ShowPBIReport("Reports0" + _user, "Missing.pbix");
                    return host.ShowPBIReport("Reports0" + _user, "Sales.pbix");
                }, Database());
                Assert.StartsWith("System.Exception: The file is not valid!", missing["error"]);
                Assert.Null(result["error"]);
                Assert.Equal("True", result["ReportWasUploaded"]);
                Assert.Equal(_service.AuthorityUrl + "reportEmbed?reportId=" + result["ReportId"], result["EmbedUrl"]);
                Assert.Equal("ann@example.com", _service.SignIn.UserOf(result["AccessToken"]));
                Assert.Single(_service.Uploads);
            }
            finally
            {
                Directory.Delete(menuPath, true);
            }
        }

        [Fact]
        public void TwoReportFilesOfTheSameNameInTwoMenusShowTheirOwnReports()
        {
            var menuPaths = new[] { "A", "B" }.Select(m => Path.Combine(Path.GetTempPath(), "PbiMenu" + m + Guid.NewGuid().ToString("N"))).ToArray();
            foreach (string menuPath in menuPaths)
            {
                Directory.CreateDirectory(Path.Combine(menuPath, "Reports"));
                File.Copy(Pbix, Path.Combine(menuPath, "Reports", "Sales.pbix"));
            }
            try
            {
                GiveMenus("p3", menuPaths);
                // the first menu's report, the second's, then the first's again
                var results = PortalOAuth2Tests.Site<SiteHost, Dictionary<string, string>[]>(Settings(), host =>
                {
                    Assert.Equal("success", DeviceSignIn(host));
                    return new[] { 0, 1, 0 }.Select(i => host.ShowPBIReport("Reports" + i + _user, "Sales.pbix")).ToArray();
                }, Database());
                Assert.All(results, result => Assert.Null(result["error"]));
                Assert.NotEqual(results[0]["ReportId"], results[1]["ReportId"]);
                Assert.Equal(results[0]["ReportId"], results[2]["ReportId"]);
                Assert.Equal(2, _service.Uploads.Count);
            }
            finally
            {
                foreach (string menuPath in menuPaths)
                    Directory.Delete(menuPath, true);
            }
        }

        [Fact]
        public void TheCodeSignInStoresTheRefreshTokenAndARefusedSignInIsAnError()
        {
            var result = PortalOAuth2Tests.Site<SiteHost, string[]>(Settings(), host =>
            {
                // the Authorize page sends the browser to the sign-in page, which sends it back to TokenCallback
                string authorize = host.Authorize(_company, _user);
                var query = HttpUtility.ParseQueryString(new Uri(authorize).Query);
                string back = _service.SignIn.Authorize(query, "ann@example.com");
                string refused = _service.SignIn.Authorize(query, "mallory@example.com");
                return new[] { authorize, host.TokenCallback(back), host.TokenCallback(refused), host.Authorize(_company, _user, true) };
            }, Database());
            Assert.StartsWith(_service.AuthorityUrl + "common/oauth2/v2.0/authorize?", result[0]);
            Assert.Equal("/dvweb/Parameters/Identification.aspx#divPowerBIAuthentication", result[1]);
            Assert.Contains("error: access_denied", result[2]);
            // in a new session the refresh token stored serves: no sign-in
            Assert.Equal("/dvweb/oauth2/Client/UsePBIApi.aspx", result[3]);
        }

        /// <summary>The site's side: one browser session of a portal user.</summary>
        public class SiteHost : MarshalByRefObject
        {
            private HttpSessionStateContainer _session = new HttpSessionStateContainer("s" + Guid.NewGuid().ToString("N"), new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);

            public string GetDeviceCode(string company, string userName)
            {
                PortalOAuth2Tests.Context("oauth2/Client/DeviceLogin.aspx", string.Empty, null, _session);
                SignIn(company, userName);
                return DVWEB.oauth2.Client.DeviceLogin.GetDeviceCodeApi();
            }

            /// <summary>The user signs in to the portal in this session.</summary>
            void SignIn(string company, string userName)
            {
                HttpContext.Current.Session["LeoCnxID"] = "pbi";
                // (signed in as by the site's login request, on a thread of its own: Mono's WCF client leaves a completed
                // transaction scope on the thread it calls from, which the security stand-in's database then refuses)
                string sessionId = HttpContext.Current.Session.SessionID;
                DVBLL.DVUser user = null;
                var login = new System.Threading.Thread(() => user = new DVBLL.DVUser(20, userName, "127.0.0.1", "pw", sessionId, "pbi", DVBLL.DVSecurity.AuthMode.ZALVIRO, company));
                login.Start();
                login.Join();
                HttpContext.Current.Session["DVUser"] = user;
            }

            /// <summary>/oauth2/Client/Authorize.aspx: where it sends the browser.</summary>
            public string Authorize(string company, string userName, bool newSession = false)
            {
                if (newSession)
                    _session = new HttpSessionStateContainer("s" + Guid.NewGuid().ToString("N"), new SessionStateItemCollection(),
                        new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
                var context = PortalOAuth2Tests.Context("oauth2/Client/Authorize.aspx", string.Empty, null, _session);
                SignIn(company, userName);
                PageContext.Run(() => PortalOAuth2Tests.Invoke(Page<DVWEB.oauth2.Client.Authorize>(context), "Page_Load", null, EventArgs.Empty));
                return context.Response.RedirectLocation;
            }

            /// <summary>/oauth2/Client/TokenCallback.aspx at the address given: where it sends the browser, or what it threw.</summary>
            public string TokenCallback(string address)
            {
                var context = PortalOAuth2Tests.Context("oauth2/Client/TokenCallback.aspx", new Uri(address).Query.TrimStart('?'), null, _session);
                try
                {
                    PageContext.Run(() => PortalOAuth2Tests.Invoke(Page<DVWEB.oauth2.Client.TokenCallback>(context), "Page_Load", null, EventArgs.Empty));
                    return context.Response.RedirectLocation + (context.Session["lastError"] as Exception)?.Message;
                }
                catch (Exception ex)
                {
                    return ex.Message;
                }
            }

            /// <summary>The page's status check, with the session's device code or the one given.</summary>
            public string CheckLoginStatus(string deviceCode = null)
            {
                PortalOAuth2Tests.Context("oauth2/Client/DeviceLogin.aspx", string.Empty, null, _session);
                if (deviceCode != null)
                    HttpContext.Current.Session["DeviceLoginFlowData"] = new ZalviRo.OAuth2.Client.TokensManager.DeviceLoginFlowData { DeviceCode = deviceCode };
                return DVWEB.oauth2.Client.DeviceLogin.CheckLoginStatusApi();
            }

            static T Page<T>(HttpContext context) where T : System.Web.UI.Page
            {
                var page = (T)FormatterServices.GetUninitializedObject(typeof(T));
                typeof(System.Web.UI.Page).GetMethod("SetContext", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { context });
                return page;
            }

            public string UsePBIApi(string pbix)
            {
                var output = new StringWriter();
                var context = PortalOAuth2Tests.Context("oauth2/Client/UsePBIApi.aspx", string.Empty, null, _session, output);
                string file = context.Server.MapPath("~/App_Data/pbix/WebFormsTest1.pbix");
                Directory.CreateDirectory(Path.GetDirectoryName(file));
                File.Copy(pbix, file, true);
                PortalOAuth2Tests.Invoke(Page<DVWEB.oauth2.Client.UsePBIApi>(context), "Page_Load", null, EventArgs.Empty);
                context.Response.Flush();
                return output.ToString();
            }

            public Dictionary<string, string> ShowPBIReport(string menu, string file)
            {
                var query = HttpUtility.ParseQueryString(string.Empty);
                DVBLL.DVQS.SetMenuAlias(query, menu);
                DVBLL.DVQS.SetMenuItemId(query, "1");
                DVBLL.DVQS.SetRelativePath(query, file);
                var context = PortalOAuth2Tests.Context("Menus/ShowPBIReport.aspx", DVBLL.DVQS.BuildQS(query).TrimStart('?'), null, _session);
                var page = Page<DVWEB.Menus.ShowPBIReport>(context);
                var boxes = typeof(DVWEB.Menus.ShowPBIReport).GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(f => f.FieldType == typeof(TextBox)).ToArray();
                foreach (var box in boxes)
                    box.SetValue(page, new TextBox());
                var result = new Dictionary<string, string>();
                try
                {
                    PortalOAuth2Tests.Invoke(page, "Page_Load", null, EventArgs.Empty);
                    result["error"] = null;
                }
                catch (TargetInvocationException ex)
                {
                    result["error"] = ex.InnerException.ToString();
                }
                foreach (var box in boxes)
                    result[box.Name] = ((TextBox)box.GetValue(page)).Text;
                HttpContext.Current = null;
                return result;
            }
        }
    }

    /// <summary>
    /// What the site does for an async page (Async="true"): its async void Page_Load and the continuations of its awaits
    /// run one after the other on the request's thread until it has completed; what it threw is thrown there.
    /// </summary>
    internal class PageContext : SynchronizationContext
    {
        readonly System.Collections.Concurrent.BlockingCollection<Tuple<SendOrPostCallback, object>> _work = new System.Collections.Concurrent.BlockingCollection<Tuple<SendOrPostCallback, object>>();
        int _operations;

        public override void OperationStarted() { Interlocked.Increment(ref _operations); }
        public override void OperationCompleted() { if (Interlocked.Decrement(ref _operations) == 0) _work.CompleteAdding(); }
        public override void Post(SendOrPostCallback d, object state) { _work.Add(Tuple.Create(d, state)); }

        public static void Run(Action page)
        {
            var context = new PageContext();
            SynchronizationContext previous = Current;
            SetSynchronizationContext(context);
            try
            {
                context.OperationStarted();
                page();
                context.OperationCompleted();
                foreach (var work in context._work.GetConsumingEnumerable(new CancellationTokenSource(TimeSpan.FromSeconds(60)).Token))
                    work.Item1(work.Item2);
            }
            finally
            {
                SetSynchronizationContext(previous);
            }
        }
    }
}
