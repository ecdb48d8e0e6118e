using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using Xunit;
using DVBLL;
using ZalviRo.Driver.Interop.Secure;

namespace Backend.Tests
{
    /// <summary>
    /// The portal's sign-in (DVBLL.DVUser) through 070's client and the Driver service (130).
    /// </summary>
    [Collection("Driver service")]
    public class PortalSignInTests
    {
        [Fact]
        public void DVUserSignsInWithTheRightPasswordAndIsRefusedAWrongOneOrAnUnknownName()
        {
            DriverServiceCollection.WithinSeconds(60, SignInWithTheRightPasswordAndAWrongOne);
        }

        private static void SignInWithTheRightPasswordAndAWrongOne()
        {
            DVUser signedIn = PortalSignIn.SignIn("Portal", "webuser", "s3cret");
            Assert.Equal("webuser", signedIn.User);
            Assert.False(signedIn.IsAdministrator);

            Assert.Null(new DVUser(20, "webuser", "127.0.0.1", "guess", "session2", "p3", DVSecurity.AuthMode.ZALVIRO, "Portal").User);
            Assert.Null(new DVUser(20, "nobody", "127.0.0.1", "s3cret", "session3", "p4", DVSecurity.AuthMode.ZALVIRO, "Portal").User);
        }

        [Fact]
        public void ASignedInUsersPasswordStaysOnTheServerAndOutOfTheCookiesSentToHim()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                using (var users = new ZalviroUsersManagement())   // in the company the portal signs in to (DataSourceForWebLogin "")
                {
                    users.InitConnection("admin", "t-cookie");
                    users.AddNewUser("", "cookieuser", "cookieuser", "s3cret", true, false, false);
                }
                string answer = PortalSite.Request("Default.aspx", "", null, PortalSite.Calling(typeof(PortalSignInTests), nameof(SignInFromTheSavedLogin)));
                Assert.Equal("cookieuser|UID", answer);
            });
        }

        /// <summary>The sign-in's user and password saved as the sign-in page saves them, then a page signs the user in from them
        /// (DWState.GetDVUser, a session without the user): the user and the names of the cookies of the answer.</summary>
        static void SignInFromTheSavedLogin(HttpContext context)
        {
            DVWEB.DWCookie.UID = "cookieuser";
            DVWEB.DWCookie.PWD = "s3cret";
            DVUser user = DVWEB.DWState.GetDVUser(false);
            context.Response.Write(user.User + "|" + string.Join(",", context.Response.Cookies.AllKeys.Distinct()));
        }

        [Fact]
        public void TheErrorPageShowsTheErrorOfThePageThatSentTheUserThere()
        {
            string[] shown = PortalOAuth2Tests.Site(new Dictionary<string, string>(), (ErrorSite site) => site.FailAndShowTheError());
            Assert.StartsWith("/dvweb/Error.aspx?info=", shown[0]);
            Assert.Equal("http://127.0.0.1/dvweb/Home.aspx", shown[1]);
            Assert.Equal("The security database is out of reach", shown[2]);
            Assert.Equal("Backend.Tests", shown[3]);
            Assert.Contains("FailAndShowTheError", shown[4]);
        }

        /// <summary>The site's side: a page fails (web.config's ErrorModule, 089, hooked its Error event), then the
        /// browser follows the module's redirect to the error page.</summary>
        public class ErrorSite : MarshalByRefObject
        {
            public string[] FailAndShowTheError()
            {
                HttpContext context = PortalOAuth2Tests.Context("Home.aspx", string.Empty);
                try { throw new InvalidOperationException("The security database is out of reach"); }
                catch (Exception ex) { context.AddError(ex); }
                PortalOAuth2Tests.Invoke(new DVERROR.ErrorModule(), "app_ErrorFullAndPartialPostBack", null, EventArgs.Empty);
                string location = context.Response.RedirectLocation;
                string info = HttpUtility.ParseQueryString(new Uri(new Uri("http://127.0.0.1"), location).Query)["info"];

                context = PortalOAuth2Tests.Context("Error.aspx", "info=" + info);
                var page = new DVWEB_Error();
                typeof(System.Web.UI.Page).GetMethod("SetContext", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { context });
                typeof(DVWEB_Error).GetField("labError", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(page, new ZalviRo.Web.UI.Controls.HighlightLabel());
                PortalOAuth2Tests.Invoke(page, "Page_Load", null, EventArgs.Empty);
                HttpContext.Current = null;
                File.Delete(Path.Combine(Path.GetTempPath(), info));
                // what the page binds its URL, source, message and stack trace to
                var shown = (DVWEB_Error.CViewData)typeof(DVWEB_Error).GetProperty("ViewData", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
                return new[] { location, shown.Url.ToString(), shown.Ex.Message, shown.Ex.Source, shown.Ex.StackTrace };
            }
        }

        [Fact]
        public void DVUserMenusAreTheMenusOfHisGroupsWithTheirSharedFoldersOnDisk()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                string menuPath = Path.Combine(Path.GetTempPath(), "PortalMenu" + System.Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(menuPath, "Reports"));
                File.WriteAllText(Path.Combine(menuPath, "Reports", "20240131.pdf"), "%PDF");
                try
                {
                    DVUser user = PortalSignIn.SignIn("PortalMenus", "reader", "pw", "Sales", menuPath, new[] { "SalesMenu" }, "OtherMenu");
                    DVMenu menu = Assert.Single(user.DVMenus);
                    Assert.Equal("SalesMenu", menu.Alias);
                    var shared = Assert.IsType<DVMenuSharedFolderItem>(Assert.Single(menu.MenuItems));
                    Assert.Equal("Reports", shared.Text);
                    shared.LoadSharedFolderContent(user, false);
                    DVFileItem file = Assert.Single(shared.FileItems);
                    Assert.Equal("20240131.pdf", file.FileName);
                    Assert.Equal(DVCalendarFileType.YYYYMMDD, file.CalendarFileType);
                }
                finally
                {
                    Directory.Delete(menuPath, true);
                }
            });
        }
    }

    /// <summary>
    /// The portal switched to Basic sign-in by DVWEBSiteConfig's b mode: its module (DVBLL over 034) in a domain that holds the
    /// switched web.config, as the site's; a request runs its AuthenticateRequest, its PostAcquireRequestState, then what a page asks
    /// first (DWState.DVUser).
    /// </summary>
    [Collection("Driver service")]
    public class PortalBasicSignInTests
    {
        [Fact]
        public void AWrongPasswordGetsTheChallengeAndTheRightOneMeetsTheLicenceCheck()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                using (var users = new ZalviroUsersManagement())   // in the company the portal signs in to (DataSourceForWebLogin "")
                {
                    users.InitConnection("admin", "t-basic");
                    users.AddNewUser("", "basicuser", "basicuser", "s3cret", true, false, false);
                }
                string site = Path.Combine(Path.GetTempPath(), "PortalBasic" + Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(site);
                File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "073_DVWEB", "web.config"), Path.Combine(site, "web.config"));
                Type.GetType("DVWEBSiteConfig.Program, DVWEBSiteConfig", true).GetMethod("UpdateWebConfig", BindingFlags.NonPublic | BindingFlags.Static)
                    .Invoke(null, new object[] { false, site, "b", "SQL01" });
                var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = Path.Combine(site, "web.config") };
                AppDomain domain = AppDomain.CreateDomain("PortalBasic", null, setup);
                try
                {
                    domain.SetData(".:!MonoAspNetHostedApp!:.", "yes");   // (Mono's web configuration reads the site's web.config only then)
                    domain.SetData(".appVPath", "/");
                    domain.SetData(".appPath", site + Path.DirectorySeparatorChar);
                    domain.DoCallBack(SignInWithAWrongPasswordThenTheRightOne);
                    Assert.Equal(new[] { "401 Basic realm=\"ZalviRo Authentication\"", "302 /SessionTimeout.aspx?ual=ual_error_unknown" }, (string[])domain.GetData("answers"));
                }
                finally
                {
                    AppDomain.Unload(domain);
                    Directory.Delete(site, true);
                }
            });
        }

        static void SignInWithAWrongPasswordThenTheRightOne()
        {
            // the module reads its section when the site starts it (Init), before a request makes the configuration the web one
            var module = new DVBLL.Web.Protocol.Http.ZalviRoCustomAuthentication();
            module.Init(new HttpApplication());
            AppDomain.CurrentDomain.SetData("answers", new[] { "wrong", "s3cret" }.Select(password =>
            {
                var context = new HttpContext(new BasicRequest("Default.aspx", "basicuser:" + password));
                SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s1", new SessionStateItemCollection(),
                    new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
                HttpContext.Current = context;
                typeof(ZalviRo.Web.Protocol.Http.CustomAuthentication).GetMethod("OnAuthenticateRequest", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(module, new object[] { null, EventArgs.Empty });
                if (context.Response.StatusCode == 401)
                    return "401 " + context.Response.Headers["WWW-Authenticate"];
                module.GetType().GetMethod("onPostAcquireRequestState", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(module, new object[] { null, EventArgs.Empty });
                DVWEB.DWState.GetDVUser(false);
                return context.Response.StatusCode + " " + context.Response.RedirectLocation;
            }).ToArray());
        }
    }

    /// <summary>
    /// What the portal's tests start with, through the Driver service: a company and a user in it (with his
    /// group and its menus, each showing the folder menuPath, and menus of the company outside the group),
    /// signed in to the portal.
    /// </summary>
    internal static class PortalSignIn
    {
        public static DVUser SignIn(string company, string user, string password, string group = null, string menuPath = null, string[] groupMenus = null, params string[] otherMenus)
        {
            using (var companies = new ZalviroCompaniesManagement())
            using (var users = new ZalviroUsersManagement())
            using (var groups = new ZalviroGroupsManagement())
            using (var links = new ZalviroUsersGroupsManagement())
            using (var menus = new ZalviroMenusManagement())
            {
                companies.InitConnection("admin", "t-" + company);
                users.InitConnection("admin", "t-" + company);
                if (!companies.GetCompanies().Any(c => c.CompanyName == company))   // the default company is shared
                    companies.AddNewCompany(company, true);
                users.AddNewUser(company, user, user, password, true, false, false);
                if (group != null)
                {
                    groups.InitConnection("admin", "t-" + company);
                    links.InitConnection("admin", "t-" + company);
                    menus.InitConnection("admin", "t-" + company);
                    groups.AddNewGroup(company, group, true, false, group);
                    links.AddUserToGroup(company, group, user);
                    foreach (string menu in (groupMenus ?? new string[0]).Concat(otherMenus))
                        menus.AddNewMenu(company, menu, menuPath, 0);
                    foreach (string menu in groupMenus ?? new string[0])
                        groups.AddMenuToGroup(company, group, menu);
                }
            }
            return new DVUser(20, user, "127.0.0.1", password, "s-" + company, "t-" + user, DVSecurity.AuthMode.ZALVIRO, company);
        }
    }
}
