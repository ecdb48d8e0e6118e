using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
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
    /// The portal's Power BI pages (issue 25), in the site's own domain (PortalOAuth2Tests.Site), against the Power BI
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

        [Fact]
        public void ShowPBIReportUploadsTheFileOfTheMenuAndGivesItsEmbedData()
        {
            string menuPath = Path.Combine(Path.GetTempPath(), "PbiMenu" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(menuPath);
            Directory.CreateDirectory(Path.Combine(menuPath, "Reports"));
            File.Copy(Pbix, Path.Combine(menuPath, "Reports", "Sales.pbix"));
            try
            {
                DriverServiceCollection.WithinSeconds(60, () =>
                {
                    using (var groups = new ZalviroGroupsManagement())
                    using (var links = new ZalviroUsersGroupsManagement())
                    using (var menus = new ZalviroMenusManagement())
                    {
                        groups.InitConnection("admin", "p2");
                        links.InitConnection("admin", "p2");
                        menus.InitConnection("admin", "p2");
                        groups.AddNewGroup(_company, "Viewers" + _user, true, false, "Viewers");
                        links.AddUserToGroup(_company, "Viewers" + _user, _user);
                        menus.AddNewMenu(_company, "Reports" + _user, menuPath, 0);
                        groups.AddMenuToGroup(_company, "Viewers" + _user, "Reports" + _user);
                    }
                });
                var result = PortalOAuth2Tests.Site<SiteHost, Dictionary<string, string>>(Settings(), host =>
                {
                    Assert.Equal("success", DeviceSignIn(host));
                    return host.ShowPBIReport("Reports" + _user, "Sales.pbix");
                }, Database());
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

        /// <summary>The site's side: one browser session of a portal user.</summary>
        public class SiteHost : MarshalByRefObject
        {
            private readonly HttpSessionStateContainer _session = new HttpSessionStateContainer("s" + Guid.NewGuid().ToString("N"), new SessionStateItemCollection(),
                new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);

            public string GetDeviceCode(string company, string userName)
            {
                PortalOAuth2Tests.Context("oauth2/Client/DeviceLogin.aspx", string.Empty, null, _session);
                HttpContext.Current.Session["LeoCnxID"] = "pbi";
                // (signed in as by the site's login request, on a thread of its own: Mono's WCF client leaves a completed
                // transaction scope on the thread it calls from, which the security stand-in's database then refuses)
                string sessionId = HttpContext.Current.Session.SessionID;
                DVBLL.DVUser user = null;
                var login = new System.Threading.Thread(() => user = new DVBLL.DVUser(20, userName, "127.0.0.1", "pw", sessionId, "pbi", DVBLL.DVSecurity.AuthMode.ZALVIRO, company));
                login.Start();
                login.Join();
                HttpContext.Current.Session["DVUser"] = user;
                return DVWEB.oauth2.Client.DeviceLogin.GetDeviceCodeApi();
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
}
