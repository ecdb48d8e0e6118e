using System;
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using System.Web;
using Xunit;
using DVBLL;
using ZalviRo.Web.Protocol.Http;

namespace Backend.Tests
{
    public class PortalTests
    {
        [Fact]
        public void GlobalReadsItsSettingFromTheConfigAndElseItsDefault()
        {
            // in a domain of its own, on the tests' config: a test of a site or a web service makes this domain's
            // configuration the web one
            var setup = new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = typeof(PortalTests).Assembly.Location + ".config" };
            AppDomain domain = AppDomain.CreateDomain("PortalTests", null, setup);
            try
            {
                domain.DoCallBack(ReadGlobalSettings);
                Assert.Equal(25, (int)domain.GetData("GridPageSize"));          // appSettings of the config
                Assert.Equal(20, (int)domain.GetData("UALTimeout"));            // absent: the code's default
                Assert.Equal(DVSecurity.AuthMode.ZALVIRO, (DVSecurity.AuthMode)domain.GetData("DWAuthMode"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void ReadGlobalSettings()
        {
            AppDomain.CurrentDomain.SetData("GridPageSize", DVWEB.Global.GridPageSize);
            AppDomain.CurrentDomain.SetData("UALTimeout", DVWEB.Global.UALTimeout);
            AppDomain.CurrentDomain.SetData("DWAuthMode", DVWEB.Global.DWAuthMode);
        }

        [Fact]
        public void DVQSReadsTheLinkItBuilds()
        {
            var qs = new NameValueCollection();
            DVQS.SetMenuAlias(qs, "Sales & Co");
            DVQS.SetRelativePath(qs, "Folder/Sample.wfv");
            string built = DVQS.BuildQS(qs);
            Assert.Equal("?__ma=Sales+%26+Co&__rp=Folder%2fSample.wfv", built);

            var parsed = HttpUtility.ParseQueryString(built.Substring(1));
            Assert.Equal("Sales & Co", DVQS.GetMenuAlias(parsed));
            Assert.Equal("Folder/Sample.wfv", DVQS.GetRelativePath(parsed));
            Assert.Null(DVQS.GetReturnUrl(parsed));
            Assert.Equal(string.Empty, DVQS.BuildQS(new NameValueCollection()));
        }

        [Fact]
        public void DigestAuthenticationAcceptsTheRightResponseAndRefusesAWrongPassword()
        {
            IContextProps props = CalculateDigestResponse.GenerateDefaultContextProps();
            var provider = new ProvidePasswordEqualUser(); // the user's password is his name
            string good = CalculateDigestResponse.GenerateResponseHeader(props, "alice", "alice", "portal", "abc123", "/Home.aspx");
            string bad = CalculateDigestResponse.GenerateResponseHeader(props, "alice", "guess", "portal", "abc123", "/Home.aspx");

            var digest = new DigestAuthenticate();
            Assert.True(digest.Authenticate(props, good, provider));
            Assert.Equal("alice", digest.UserName);
            Assert.False(new DigestAuthenticate().Authenticate(props, bad, provider));
        }

        [Fact]
        public void DigestAuthenticationAcceptsTheRightResponseForAUriWithBraces()
        {
            // the request's URI is hashed as it is, not read as a format
            IContextProps props = CalculateDigestResponse.GenerateDefaultContextProps();
            string good = CalculateDigestResponse.GenerateResponseHeader(props, "alice", "alice", "portal", "abc123", "/odata/Demo/1/Sales.wfv/1/Customers?$filter=Name eq '{x}'");

            Assert.True(new DigestAuthenticate().Authenticate(props, good, new ProvidePasswordEqualUser()));
        }

        [Fact]
        public void BasicAuthenticationAcceptsTheRightPasswordAndRefusesAWrongOne()
        {
            IContextProps props = CalculateDigestResponse.GenerateDefaultContextProps();
            var provider = new ProvidePasswordEqualUser();
            Func<string, string> header = s => "Basic " + Convert.ToBase64String(Encoding.GetEncoding("iso-8859-1").GetBytes(s));

            Assert.True(new BasicAuthenticate().Authenticate(props, header("bob:bob"), provider));
            Assert.False(new BasicAuthenticate().Authenticate(props, header("bob:nope"), provider));
            Assert.Throws<HttpException>(() => new BasicAuthenticate().Authenticate(props, "Basic !!", provider));
        }

        static void ThemeFile(HttpContext context)
        {
            new DVWEB.ActiveTheme().ProcessRequest(context);
            context.Response.Write("|" + context.Response.StatusCode);
        }

        [Fact]
        public void TheThemeHandlerAnswersAFileOfTheThemeAndRefusesAMissingFileAndAPathClimbingOut()
        {
            // (the tests' folder holds the site's theme, App_Themes/Default)
            string[] answers = new[] { "Default.css", "missing.css", "../../Backend.Tests.dll.config" }
                .Select(p => PortalSite.Request("ActiveTheme.ashx", "p=" + Uri.EscapeDataString(p), null, PortalSite.Calling(typeof(PortalTests), nameof(ThemeFile)))).ToArray();
            Assert.EndsWith("|200", answers[0]);
            Assert.Contains("body", answers[0]);
            Assert.Equal(new[] { "|404", "|403" }, answers.Skip(1));
        }
    }
}
