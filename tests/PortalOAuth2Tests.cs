using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Security.Principal;
using System.ServiceModel;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Xml.Linq;
using Xunit;
using ZalviRo.Driver.Interop.Secure;
using ZalviRo.Driver.WCF;
using ZalviRo.Driver.WCF.OAuth2;

namespace Backend.Tests
{
    /// <summary>
    /// The portal's OAuth2 pieces as the site joins them (web.config modules, the .ashx/.aspx
    /// classes), each run in an AppDomain of its own: System.Web keeps the site's virtual path (/dvweb) and
    /// the site's settings (oauth2_*) for the whole domain.
    /// </summary>
    [Collection("Driver service")]
    public class PortalOAuth2Tests
    {
        /// <summary>A request of the site at /dvweb, with an Authorization header when given.</summary>
        class SiteRequest : SimpleWorkerRequest
        {
            private readonly string _page, _authorization;
            public SiteRequest(string page, string query, string authorization, TextWriter output)
                : base(page, query, output)
            {
                _page = page;
                _authorization = authorization;
            }
            // (Mono's takes the first folder of a page in a sub-folder for the file, the rest for path info)
            public override string GetFilePath() { return GetAppPath() + "/" + _page; }
            public override string GetPathInfo() { return string.Empty; }
            public override string GetKnownRequestHeader(int index)
            {
                return index == HeaderAuthorization ? _authorization : base.GetKnownRequestHeader(index);
            }
        }

        internal static HttpContext Context(string page, string query, string authorization = null, HttpSessionStateContainer session = null, TextWriter output = null)
        {
            var context = new HttpContext(new SiteRequest(page, query, authorization, output ?? new StringWriter()));
            var application = new HttpApplication();
            typeof(HttpApplication).GetField("context", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(application, context);
            context.ApplicationInstance = application;
            if (session != null)
                SessionStateUtility.AddHttpSessionStateToContext(context, session);
            HttpContext.Current = context;
            return context;
        }

        internal static void Invoke(object target, string method, params object[] args)
        {
            try
            {
                target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(target, args);
            }
            catch (TargetInvocationException ex) when (ex.InnerException is ThreadAbortException)
            {
                Thread.ResetAbort();
            }
        }

        /// <summary>
        /// Hosts the site at /dvweb in a domain of its own (as the ASP.NET host does: its web.config holds the
        /// given appSettings, its bin is the tests' folder) and returns what the site's classes run there.
        /// </summary>
        static T Site<T>(IDictionary<string, string> appSettings, Func<SiteHost, T> run)
        {
            return Site<SiteHost, T>(appSettings, run);
        }

        /// <summary>(config: more sections of the web.config, configSections first)</summary>
        internal static T Site<THost, T>(IDictionary<string, string> appSettings, Func<THost, T> run, params XElement[] config)
        {
            string site = Path.Combine(Path.GetTempPath(), "dvweb-oauth2-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(site);
            try
            {
                new XDocument(new XElement("configuration", config.Take(1), new XElement("appSettings",
                    appSettings.Select(setting => new XElement("add", new XAttribute("key", setting.Key), new XAttribute("value", setting.Value)))), config.Skip(1))).Save(Path.Combine(site, "web.config"));
                System.Diagnostics.Process.Start("ln", "-s \"" + AppDomain.CurrentDomain.BaseDirectory.TrimEnd('/') + "\" \"" + Path.Combine(site, "bin") + "\"").WaitForExit();
                // as ApplicationHost.CreateApplicationHost sets a site's domain up, without its shadow copy of bin
                // (the library's native stand-ins, libkernel32.so..., lie beside it)
                var setup = new AppDomainSetup { ApplicationBase = site, ConfigurationFile = Path.Combine(site, "web.config"), PrivateBinPath = "bin", DisallowCodeDownload = true };
                var domain = AppDomain.CreateDomain("DVWEB", null, setup);
                domain.SetData(".appDomain", "*");
                domain.SetData(".:!MonoAspNetHostedApp!:.", "yes");   // (Mono's web configuration reads the site's web.config only then)
                domain.SetData(".appPath", site + Path.DirectorySeparatorChar);
                domain.SetData(".appVPath", "/dvweb");
                domain.SetData(".appId", "dvweb");
                domain.SetData(".domainId", "dvweb");
                domain.SetData(".hostingVirtualPath", "/dvweb");
                domain.SetData(".hostingInstallDir", Path.GetDirectoryName(typeof(object).Assembly.Location));
                var host = (THost)domain.CreateInstanceAndUnwrap(typeof(THost).Assembly.FullName, typeof(THost).FullName);
                try
                {
                    // (the site's calls of the Driver service are bounded: under Mono its net.tcp listener now and then stalls)
                    T result = default(T);
                    DriverServiceCollection.WithinSeconds(120, () => result = run(host));
                    return result;
                }
                finally
                {
                    // (a Response.End of the site's page, caught there, leaves its abort pending until the domain goes)
                    // A domain that opened the SQLite database stays: under Mono, SQLite in a domain after another
                    // that used it was unloaded aborts the process.
                    try { if (config.Length == 0) AppDomain.Unload(domain); }
                    catch (ThreadAbortException) { Thread.ResetAbort(); }
                }
            }
            finally
            {
                File.Delete(Path.Combine(site, "bin"));
                Directory.Delete(site, true);
            }
        }

        [Fact]
        public void RegisteredClientGetsATokenThatTheBearerPageTakesAndNoOrAnUnknownTokenIsRefused()
        {
            var result = Site(new Dictionary<string, string>(), host => host.TokenAndBearer());
            {
                var location = new Uri(Get(result, "location"));
                Assert.Equal("https://app.example/cb", location.GetLeftPart(UriPartial.Path));
                var fragment = HttpUtility.ParseQueryString(location.Fragment.TrimStart('#'));
                Assert.Equal("s1", fragment["state"]);
                Assert.Equal("bearer", fragment["token_type"]);
                Assert.False(string.IsNullOrEmpty(fragment["access_token"]));

                Assert.Equal("200", Get(result, "status.good"));
                Assert.Equal(WindowsIdentity.GetCurrent().Name, Get(result, "user.good"));
                Assert.Equal("401", Get(result, "status.none"));
                Assert.StartsWith("Bearer realm=", Get(result, "www.none"));
                Assert.Equal("401", Get(result, "status.unknown"));
                Assert.Null(Get(result, "user.unknown"));
            }
        }

        [Fact]
        public void SignInThroughTheOIDCProviderLandsOnTheAskedPageAndAWrongVerifierIsRefused()
        {
            using (var provider = new Stubs.OIDCProvider.OIDCProvider())
            {
                provider.AddUser("ann", "pw");
                provider.AddClient("portal");
                string company = "OIDC" + Guid.NewGuid().ToString("N").Substring(0, 8);
                var settings = new Dictionary<string, string>
                {
                    ["oauth2_enabled"] = "true",
                    ["oauth2_apiuri"] = provider.BaseUrl,
                    ["oauth2_authuri"] = provider.BaseUrl + "/auth",
                    ["oauth2_tokenuri"] = provider.BaseUrl + "/token",
                    ["oauth2_jwtCertificateFilePath"] = provider.BaseUrl + "/certs",
                    ["oauth2_client_id"] = "portal",
                    ["DataSourceForWebLogin"] = company,
                };

                var signedIn = Site(settings, host => host.OIDCSignIn(company, false));
                Assert.Null(Get(signedIn, "error"));
                Assert.Equal("http://127.0.0.1/dvweb/Default.aspx", Get(signedIn, "location"));
                Assert.Equal("ann", Get(signedIn, "user"));

                var refused = Site(settings, host => host.OIDCSignIn(company, true));
                Assert.EndsWith("/dvweb/Error.aspx", Get(refused, "location"));
                Assert.Contains("invalid_grant", Get(refused, "error"));
                Assert.Null(Get(refused, "user"));
            }
        }

        [Fact]
        public void SignInThroughTheImplicitFlowTakesTheTokensOnlyWithTheStateAndNonceItSent()
        {
            using (var provider = new Stubs.OIDCProvider.OIDCProvider())
            {
                provider.AddUser("ann", "pw");
                provider.AddClient("portal");
                string company = "OIDC" + Guid.NewGuid().ToString("N").Substring(0, 8);
                var settings = new Dictionary<string, string>
                {
                    ["oauth2_enabled"] = "true",
                    ["oauth2_PKCE"] = "false",
                    ["oauth2_apiuri"] = provider.BaseUrl,
                    ["oauth2_authuri"] = provider.BaseUrl + "/auth",
                    ["oauth2_jwtCertificateFilePath"] = provider.BaseUrl + "/certs",
                    ["oauth2_client_id"] = "portal",
                    ["DataSourceForWebLogin"] = company,
                };

                var signedIn = Site(settings, host => host.OIDCImplicitSignIn(company, null));
                Assert.Null(Get(signedIn, "error"));
                Assert.Equal("ann", Get(signedIn, "user"));
                var again = Site(settings, host => host.OIDCImplicitSignIn(company, null));
                Assert.NotEqual(Get(signedIn, "nonce"), Get(again, "nonce"));

                // the answer to another sign-in of the browser (its state, then its nonce, not the session's)
                foreach (string key in new[] { "oauth2:state", "oauth2:nonce" })
                {
                    var refused = Site(settings, host => host.OIDCImplicitSignIn(company, key));
                    Assert.EndsWith("/dvweb/Error.aspx", Get(refused, "location"));
                    Assert.Null(Get(refused, "user"));
                }
            }
        }

        [Fact]
        public void OIDCWebServiceGivesTheSignInAddressAndTradesACodeForTokensAndAWrongVerifierIsRefused()
        {
            using (var provider = new Stubs.OIDCProvider.OIDCProvider())
            {
                provider.AddUser("ann", "pw");
                provider.AddClient("portal");
                var settings = new Dictionary<string, string>
                {
                    ["oauth2_authuri"] = provider.BaseUrl + "/auth",
                    ["oauth2_tokenuri"] = provider.BaseUrl + "/token",
                    ["oauth2_client_id"] = "portal",
                };
                // a client of the service (an application signing its user in): the sign-in address, the user signs in
                // there with a PKCE challenge, the service trades the code (once with the verifier, once with a wrong one)
                const string redirect = "http://127.0.0.1/app/back", verifier = "a-verifier-of-the-application-0123456789";
                string challenge;
                using (var sha = System.Security.Cryptography.SHA256.Create())
                    challenge = Convert.ToBase64String(sha.ComputeHash(System.Text.Encoding.ASCII.GetBytes(verifier))).TrimEnd('=').Replace('+', '-').Replace('/', '_');
                var result = Site(settings, host =>
                {
                    string authUri = host.OIDCInfo();
                    var answers = new List<string> { authUri };
                    foreach (string sent in new[] { verifier, "x" + verifier })
                    {
                        var form = HttpUtility.ParseQueryString(new Uri(authUri).Query);
                        form["redirect_uri"] = redirect;
                        form["code_challenge"] = challenge;
                        form["code_challenge_method"] = "S256";
                        form["username"] = "ann";
                        form["password"] = "pw";
                        using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(20) })
                        {
                            var back = http.PostAsync(authUri.Substring(0, authUri.IndexOf('?')), new FormUrlEncodedContent(form.AllKeys.ToDictionary(k => k, k => form[k]))).Result.Headers.Location;
                            answers.Add(host.OIDCToken(HttpUtility.ParseQueryString(back.Query)["code"], redirect, sent));
                        }
                    }
                    return answers.ToArray();
                });
                Assert.StartsWith(provider.BaseUrl + "/auth?response_type=code&scope=openid profile&client_id=portal", result[0]);
                var tokens = Newtonsoft.Json.Linq.JObject.Parse(result[1]);
                Assert.Equal("ann", (string)Newtonsoft.Json.Linq.JObject.Parse(System.Text.Encoding.UTF8.GetString(Jose.Base64Url.Decode(((string)tokens["id_token"]).Split('.')[1])))["preferred_username"]);
                Assert.Equal("invalid_grant", (string)Newtonsoft.Json.Linq.JObject.Parse(result[2])["error"]);
            }
        }

        [Fact]
        public void PasswordCallbackServiceTakesThePasswordOfARequestWithItsSecretAndRefusesAWrongSecret()
        {
            string[] result = Site(new Dictionary<string, string>(), host => host.PasswordCallback());
            Assert.Equal(new[] { "False", "True", "pw", "True", "False", "True", "False" }, result);
        }

        static string Get(Dictionary<string, string> result, string name)
        {
            string value;
            return result.TryGetValue(name, out value) ? value : null;
        }

        /// <summary>The site's side of the tests: it runs in the site's domain.</summary>
        public class SiteHost : MarshalByRefObject
        {
        public Dictionary<string, string> TokenAndBearer()
        {
            var domain = new Dictionary<string, string>();
            // a client registered with the Driver service's OAuth2Management (as the portal's Identification page does);
            // read in this domain: Mono's registry keeps what a process read of a key, and the service wrote its port later
            string clientId = "app-" + Guid.NewGuid().ToString("N");
            var factory = new ChannelFactory<IOAuth2Module>(new NetTcpBinding { SendTimeout = TimeSpan.FromSeconds(20) },
                new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/OAuth2Management", UserManagementService.ReadZalviRoLogPort())));
            factory.Endpoint.Behaviors.Add((System.ServiceModel.Description.IEndpointBehavior)Activator.CreateInstance(
                typeof(ZalviroUsersManagement).Assembly.GetType("ZalviRo.Driver.Service.ZalviRoAuthentBehavior"), "admin", "o1"));
            ZalviRo.Driver.Interop.Common.OpenChannel(ref factory).AddNewClientID(new OAuth2ClientCredentials
            {
                Name = "Report viewer", ClientID = clientId, Secret = "s", CreationDate = DateTime.Now,
                AuthorizedRedirectURIs = new List<string> { "https://app.example/cb" }, AuthorizedJSOrigins = new List<string> { "https://app.example" }
            });
            factory.Close();

            // /oauth2/token.ashx, asked by a user the web server signed in (Windows)
            var query = "response_type=token&client_id=" + clientId + "&redirect_uri=" + HttpUtility.UrlEncode("https://app.example/cb") + "&state=s1";
            var context = Context("oauth2/token.ashx", query);
            context.User = new WindowsPrincipal(WindowsIdentity.GetCurrent());
            new DVWEB.OAuth2.Token().ProcessRequest(context);
            string location = context.Response.RedirectLocation;
            domain.Add("location", location);
            string token = HttpUtility.ParseQueryString(new Uri(location).Fragment.TrimStart('#'))["access_token"];

            // the page registered for bearer tokens (web.config's OAuth2HttpModule, before the page runs)
            foreach (var call in new[] { Tuple.Create("good", "Bearer " + token), Tuple.Create("none", (string)null), Tuple.Create("unknown", "Bearer x" + token) })
            {
                context = Context("oauth2/TestAfterLogin.aspx", string.Empty, call.Item2);
                Invoke(new DVWEB.OAuth2HttpModule(), "OnApplicationAuthenticateRequest", context.ApplicationInstance, EventArgs.Empty);
                domain.Add("status." + call.Item1, context.Response.StatusCode.ToString());
                domain.Add("www." + call.Item1, context.Response.Headers["WWW-Authenticate"]);
                domain.Add("user." + call.Item1, context.User?.Identity.Name);
            }
            HttpContext.Current = null;
            return domain;
        }

        /// <summary>/oauth2/WebServices/OIDCWebService.asmx: GetOIDCInfo's sign-in address.</summary>
        public string OIDCInfo()
        {
            Context("oauth2/WebServices/OIDCWebService.asmx", string.Empty);
            try { return new DVWEB.oauth2.WebServices.OIDCWebService().GetOIDCInfo(0, null).AuthUri; }
            finally { HttpContext.Current = null; }
        }

        /// <summary>/oauth2/WebServices/OIDCWebService.asmx: Token's answer (the provider's) for the code.</summary>
        public string OIDCToken(string code, string redirectUri, string codeVerifier)
        {
            Context("oauth2/WebServices/OIDCWebService.asmx", string.Empty);
            try { return new DVWEB.oauth2.WebServices.OIDCWebService().Token(code, redirectUri, codeVerifier, 0, null); }
            finally { HttpContext.Current = null; }
        }

        /// <summary>
        /// /oauth2/WebServices/SechlpSXZalviRoUserPasswordCallbackWS.asmx, called back by the security helper for two open
        /// password requests: an unknown request, then the first one's secret and password; the second with a wrong secret.
        /// </summary>
        public string[] PasswordCallback()
        {
            Context("oauth2/WebServices/SechlpSXZalviRoUserPasswordCallbackWS.asmx", string.Empty);
            var requests = DVWEB.oauth2.WebServices.StaticSechlpSXZalviRoUserPasswordCallbackWS.GetInstance().GetKnownReqIds();
            var first = new DVBLL.OAuth2.GetPwdRequestData { Secret = "s1" };
            var second = new DVBLL.OAuth2.GetPwdRequestData { Secret = "s2" };
            requests["r1"] = first;
            requests["r2"] = second;
            var service = new DVWEB.oauth2.WebServices.SechlpSXZalviRoUserPasswordCallbackWS();
            bool unknown = service.ValidateSecret("r0", "s1");
            bool accepted = service.ValidateSecret("r1", "s1");
            service.GivePassword("r1", "pw");
            bool refused = service.ValidateSecret("r2", "s1");
            HttpContext.Current = null;
            return new[] { unknown, accepted }.Select(b => b.ToString()).Concat(new[] { first.Password, first.AcceptedEvent.WaitOne(0).ToString(),
                refused.ToString(), second.NotAcceptedEvent.WaitOne(0).ToString(), second.AcceptedEvent.WaitOne(0).ToString() }).ToArray();
        }

        /// <summary>A browser asks /Default.aspx and signs in at the provider as ann: where the provider sends it back,
        /// and the nonce the portal asked for.</summary>
        Uri SignInAtTheProvider(HttpSessionStateContainer session, out string nonce)
        {
            var context = Context("Default.aspx", string.Empty, null, session);
            context.Session["LeoCnxID"] = "oidc";   // as the site's Session_Start
            var module = new DVWEB.Code.OAuth2OIDC.OIDCHttpModule();
            module.OnPostAcquireRequestState(null, EventArgs.Empty);
            Invoke(module, "OnPreRequestHandlerExecute", null, EventArgs.Empty);
            var authorize = new Uri(context.Response.RedirectLocation);

            var form = HttpUtility.ParseQueryString(authorize.Query);
            nonce = form["nonce"];
            form["username"] = "ann";
            form["password"] = "pw";
            using (var http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { Timeout = TimeSpan.FromSeconds(20) })
            {
                var answer = http.PostAsync(authorize.GetLeftPart(UriPartial.Path), new FormUrlEncodedContent(form.AllKeys.ToDictionary(k => k, k => form[k]))).Result;
                return answer.Headers.Location;
            }
        }

        /// <summary>A browser asks /Default.aspx, signs in at the provider, and comes back with the code.</summary>
        public Dictionary<string, string> OIDCSignIn(string company, bool wrongVerifier)
        {
            var result = new Dictionary<string, string>();
            if (!wrongVerifier)   // (the first sign-in, the company's user a portal admin made)
            using (var companies = new ZalviroCompaniesManagement())
            using (var users = new ZalviroUsersManagement())
            {
                companies.InitConnection("admin", "o2");
                users.InitConnection("admin", "o2");
                companies.AddNewCompany(company, true);
                users.AddNewUser(company, "ann", "Ann", "secret", true, false, false);
            }
            var session = new HttpSessionStateContainer("s" + Guid.NewGuid().ToString("N"), new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            Uri back = SignInAtTheProvider(session, out _);
            var context = Context("oauth2/OAuth2AuthorizedByCodePKCE.aspx", back.Query.TrimStart('?'), null, session);
            if (wrongVerifier)
                context.Session["oauth2:code_verifier"] = "x" + context.Session["oauth2:code_verifier"];
            var page = (DVWEB.oauth2.OAuth2AuthorizedByCodePKCE)System.Runtime.Serialization.FormatterServices.GetUninitializedObject(typeof(DVWEB.oauth2.OAuth2AuthorizedByCodePKCE));
            typeof(System.Web.UI.Page).GetMethod("SetContext", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { context });
            Invoke(page, "Page_Load", null, EventArgs.Empty);
            result.Add("location", context.Response.RedirectLocation);
            result.Add("user", (context.Session["DVUser"] as DVBLL.DVUser)?.User);
            result.Add("error", (context.Session["lastError"] as Exception)?.Message);
            HttpContext.Current = null;
            return result;
        }

        /// <summary>
        /// A browser asks /Default.aspx, signs in at the provider through the implicit flow, and comes back with the
        /// tokens, which OAuth2Authenticated.aspx hands to OAuth2AuthenticatedStep2.ashx; with <paramref name="otherSignIn"/>
        /// that value of the session is another sign-in's when the answer comes.
        /// </summary>
        public Dictionary<string, string> OIDCImplicitSignIn(string company, string otherSignIn)
        {
            var result = new Dictionary<string, string>();
            using (var companies = new ZalviroCompaniesManagement())
            using (var users = new ZalviroUsersManagement())
            {
                companies.InitConnection("admin", "o3");
                users.InitConnection("admin", "o3");
                if (!companies.GetCompanies().Any(c => c.CompanyName == company))
                {
                    companies.AddNewCompany(company, true);
                    users.AddNewUser(company, "ann", "Ann", "secret", true, false, false);
                }
            }
            var session = new HttpSessionStateContainer("s" + Guid.NewGuid().ToString("N"), new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
            Uri back = SignInAtTheProvider(session, out string nonce);
            result.Add("nonce", nonce);
            var context = Context("oauth2/OAuth2AuthenticatedStep2.ashx", back.Fragment.TrimStart('#'), null, session);
            if (otherSignIn != null)
                context.Session[otherSignIn] = Guid.NewGuid().ToString();
            Invoke(new DVWEB.oauth2.OAuth2AuthenticatedStep2(), "ProcessRequest", context);
            result.Add("location", context.Response.RedirectLocation);
            result.Add("user", (context.Session["DVUser"] as DVBLL.DVUser)?.User);
            result.Add("error", (context.Session["lastError"] as Exception)?.Message);
            HttpContext.Current = null;
            return result;
        }
        }
    }
}
