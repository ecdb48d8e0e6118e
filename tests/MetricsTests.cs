using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using Microsoft.Win32;
using Xunit;
using DVBLL;
using ZalviRo.Core.Security.Principal;
using ZalviRo.Driver.Interop.Secure;
using ZalviRo.Server.Metrics;

namespace Backend.Tests
{
    [Collection("Driver service")]
    public class MetricsTests
    {
        [Fact]
        public void TheSiteProcessReportsItsCpuAndMemory()
        {
            // the site stores its worker's pid under dvweb_w3wp; this process stands for the site
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\DataSet\Dynamic Data Web\General"))
            {
                object previous = key.GetValue("dvweb_w3wp");
                key.SetValue("dvweb_w3wp", Process.GetCurrentProcess().Id);
                try
                {
                    new ZalviRoServerProcessCPUMetrics(); // the first reading starts the sampling
                    var busy = Stopwatch.StartNew();
                    while (busy.ElapsedMilliseconds < 300) { }
                    var cpu = new ZalviRoServerProcessCPUMetrics();
                    var memory = new ZalviRoServerProcessMemoryMetrics();

                    Assert.True(cpu.Single(m => m.ProcessName == "dvweb").CPUUsagePercentage.Value > 0);
                    ProcessMemoryMetrics site = memory.Single(m => m.ProcessName == "dvweb");
                    Assert.True(site.WorkingSetMeasure.Value > 0 && site.CommitSizeMeasure.Value > 0);
                    Assert.True(memory.Last().WorkingSetMeasure.Value >= site.WorkingSetMeasure.Value);

                    string json = memory.ToDictionary().Format(Formatting.Json);
                    Assert.Contains("\"Key\":\"dvweb\",\"Value\":{\"CommitSize\":{\"Value\":" + site.CommitSizeMeasure.Value, json);
                }
                finally
                {
                    if (previous == null) key.DeleteValue("dvweb_w3wp", false); else key.SetValue("dvweb_w3wp", previous);
                }
            }
        }

        [Fact]
        public void TheDdiHandlersReportTheConnectionCacheWithItsTotalRow()
        {
            // what /Metrics/Ddi.ashx and DdiConnect.ashx format (the engine's connection cache: its stand-in under Mono)
            string ddi = new ConnectionCacheMetrics(Formatting.Json).ToDictionary().Format(Formatting.Json);
            string connect = new ConnectionCacheDdiMetrics(Formatting.Json, "Connect").ToDictionary().Format(Formatting.Json);
            Assert.Contains("\"Key\":\"_ALL\"", ddi);
            Assert.Contains("\"Key\":\"_ALL\"", connect);
        }
    
        /// <summary>A user of a new company, signed in; an administrator when his group is a supervisor group.</summary>
        static DVUser SignIn(bool administrator)
        {
            string company = "Metrics" + Guid.NewGuid().ToString("N").Substring(0, 8);
            DVUser user = null;
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                PortalSignIn.SignIn(company, "watcher", "pw");
                using (var groups = new ZalviroGroupsManagement())
                {
                    groups.InitConnection("admin", "m-" + company);
                    groups.AddNewGroup(company, "Operators", true, administrator, "Operators");
                }
                using (var links = new ZalviroUsersGroupsManagement())
                {
                    links.InitConnection("admin", "m-" + company);
                    links.AddUserToGroup(company, "Operators", "watcher");
                }
                user = new DVUser(20, "watcher", "127.0.0.1", "pw", "m-" + company, "m-" + company, DVSecurity.AuthMode.ZALVIRO, company);
            });
            Assert.Equal(administrator, user.IsAdministrator);
            return user;
        }

        [Fact]
        public void AnAdministratorGetsEachMetricsHandlerAsJson()
        {
            DVUser admin = SignIn(true);
            var answers = PortalOAuth2Tests.Site(new Dictionary<string, string>(), (SiteHost host) =>
                new[] { "Cpu", "Memory", "Handle", "Ddi", "DdiConnect", "DdiQuery" }.Select(handler => host.Handler(admin, handler, "__format=json")).ToArray());
            foreach (string answer in answers)
                Assert.StartsWith("200 [{\"Key\":\"", answer);
            Assert.Contains("\"Key\":\"_ALL\"", answers[0]);
        }

        [Fact]
        public void TheDashboardShowsTheAdministratorEachGrid()
        {
            DVUser admin = SignIn(true);
            int[] rows = PortalOAuth2Tests.Site(new Dictionary<string, string>(), (SiteHost host) => host.Dashboard(admin));
            Assert.All(rows, count => Assert.True(count > 0));
        }

        [Fact]
        public void AUserWhoIsNoAdministratorGetsInWithTheAccessKeyOnlyAndNotToExecSql()
        {
            DVUser user = SignIn(false);
            // the key as web.config holds it: encrypted for the machine (MetricsCommon's entropy)
            string key = Guid.NewGuid().ToString("N");
            var settings = new Dictionary<string, string> { ["MetricsAccessKey"] = new EncryptDecryptPassword(DataProtectionScope.LocalMachine) { AdditionalEntropy = new byte[32] }.Encrypt(key) };
            string[] answers = PortalOAuth2Tests.Site(settings, (SiteHost host) => new[]
            {
                host.Handler(user, "Memory", "__format=json"),
                host.Handler(user, "Memory", "__format=json&accessKey=x" + key),
                host.Handler(user, "Memory", "__format=json&accessKey=" + key),
                host.Handler(user, "Cpu", "__format=execsql&accessKey=" + key),
            });
            Assert.Equal("401 ", answers[0]);
            Assert.Equal("401 ", answers[1]);
            Assert.StartsWith("200 [{\"Key\":\"", answers[2]);
            Assert.Contains("The ExecSql format is not allowed", answers[3]);
        }

        /// <summary>The site's side: a request of the signed-in user under /Metrics (whom MetricsBypassModule lets through).</summary>
        public class SiteHost : MarshalByRefObject
        {
            static HttpContext SignedIn(DVUser user, string page, string query, TextWriter output)
            {
                var session = new HttpSessionStateContainer("s" + Guid.NewGuid().ToString("N"), new SessionStateItemCollection(),
                    new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false);
                HttpContext context = PortalOAuth2Tests.Context(page, query, null, session, output);
                context.Session[DVWEB.DWState._DVUser] = user;
                context.User = new GenericPrincipal(new GenericIdentity("anonymous-metrics-user"), new string[0]);
                return context;
            }

            /// <summary>/Metrics/handler.ashx?query: the status and what was written, or what it threw.</summary>
            public string Handler(DVUser user, string handler, string query)
            {
                var output = new StringWriter();
                HttpContext context = SignedIn(user, "Metrics/" + handler + ".ashx", query, output);
                try
                {
                    ((IHttpHandler)Activator.CreateInstance(typeof(DVWEB.Metrics.Cpu).Assembly.GetType("DVWEB.Metrics." + handler))).ProcessRequest(context);
                    context.Response.Flush();
                    return context.Response.StatusCode + " " + output;
                }
                catch (Exception ex)
                {
                    return ex.ToString();
                }
                finally
                {
                    HttpContext.Current = null;
                }
            }

            /// <summary>/Metrics/Dashboard.aspx loaded, then refreshed (its button): the rows of each grid.</summary>
            public int[] Dashboard(DVUser user)
            {
                HttpContext context = SignedIn(user, "Metrics/Dashboard.aspx", string.Empty, new StringWriter());
                var page = new DVWEB.Metrics.Dashboard();
                typeof(System.Web.UI.Page).GetMethod("SetContext", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).Invoke(page, new object[] { context });
                var fields = typeof(DVWEB.Metrics.Dashboard).GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
                foreach (var field in fields.Where(f => f.FieldType == typeof(GridView) || f.FieldType == typeof(HiddenField) || f.FieldType == typeof(Label)))
                    field.SetValue(page, Activator.CreateInstance(field.FieldType));
                PortalOAuth2Tests.Invoke(page, "Page_Load", null, EventArgs.Empty);
                PortalOAuth2Tests.Invoke(page, "refreshClick", null, EventArgs.Empty);
                HttpContext.Current = null;
                return fields.Where(f => f.FieldType == typeof(GridView)).OrderBy(f => f.Name).Select(f => ((GridView)f.GetValue(page)).Rows.Count).ToArray();
            }
        }
    }
}
