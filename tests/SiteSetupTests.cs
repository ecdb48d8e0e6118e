using System;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Threading;
using System.Xml;
using Microsoft.Win32;
using Xunit;
using ZalviRo.Configuration.SvcProfileWizard;

namespace Backend.Tests
{
    /// <summary>
    /// The site setup tools against the IIS stand-in: a copy of stubs/Microsoft.Web.Administration/sample
    /// in a temp folder (applicationHost.config and minimal site web.config files), recorded as installed
    /// IIS in HKLM\SOFTWARE\Microsoft\InetStp (Mono's registry folder) for the time of each test.
    /// </summary>
    public class SiteSetupTests : IDisposable
    {
        const string InetStp = @"SOFTWARE\Microsoft\InetStp";
        readonly string _root = Path.Combine(Path.GetTempPath(), "iis-" + Guid.NewGuid().ToString("N"));
        readonly object _savedInstallPath, _savedMajorVersion;

        public SiteSetupTests()
        {
            string sample = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", "..", "..", "stubs", "Microsoft.Web.Administration", "sample");
            Copy(sample, _root);
            System.Environment.SetEnvironmentVariable("SystemDrive", _root);
            using (var key = Registry.LocalMachine.OpenSubKey(InetStp))
            {
                _savedInstallPath = key?.GetValue("InstallPath");
                _savedMajorVersion = key?.GetValue("MajorVersion");
            }
            InstallIis(true);
        }

        public void Dispose()
        {
            Registry.LocalMachine.DeleteSubKeyTree(InetStp, false);
            if (_savedMajorVersion != null)
                using (var key = Registry.LocalMachine.CreateSubKey(InetStp))
                {
                    key.SetValue("MajorVersion", _savedMajorVersion, RegistryValueKind.DWord);
                    key.SetValue("InstallPath", _savedInstallPath ?? "");
                }
            Directory.Delete(_root, true);
        }

        static void Copy(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string dir in Directory.GetDirectories(from))
                Copy(dir, Path.Combine(to, Path.GetFileName(dir)));
        }

        void InstallIis(bool installed)
        {
            Registry.LocalMachine.DeleteSubKeyTree(InetStp, false);
            if (installed)
                using (var key = Registry.LocalMachine.CreateSubKey(InetStp))
                {
                    key.SetValue("MajorVersion", 10, RegistryValueKind.DWord);
                    key.SetValue("InstallPath", Path.Combine(_root, "inetsrv"));
                }
        }

        static int RunMain(string program, params string[] args)
        {
            MethodInfo main = Type.GetType(program + ".Program, " + program, true).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            return (int)main.Invoke(null, new object[] { args });
        }

        XmlDocument Load(string relativePath)
        {
            var doc = new XmlDocument();
            doc.Load(Path.Combine(_root, relativePath));
            return doc;
        }

        string HostValue(string xpath)
        {
            return Load("inetsrv/config/applicationHost.config").SelectSingleNode(xpath)?.Value;
        }

        [Fact]
        public void DVWEBSiteConfigSwitchesPortalFromFormsToWindowsAndBack()
        {
            const string webConfig = "inetpub/wwwroot/dvweb/web.config";
            const string windowsAuth = "configuration/location[@path='Default Web Site/dvweb']/system.webServer/security/authentication/windowsAuthentication/@enabled";

            Assert.Equal(0, RunMain("DVWEBSiteConfig", "SQL01", "w"));
            XmlDocument doc = Load(webConfig);
            Assert.Equal("Windows", doc.SelectSingleNode("configuration/system.web/authentication/@mode").Value);
            Assert.Equal("true", doc.SelectSingleNode("configuration/PostWindowsAuthentication/@enabled").Value);
            Assert.Null(doc.SelectSingleNode("configuration/location[@path='r']/system.web/authorization"));
            Assert.Equal("Server=SQL01; Database=DataSetReport; Trusted_Connection=Yes;", doc.SelectSingleNode("configuration/connectionStrings/add[@name='DataSetReport']/@connectionString").Value);
            Assert.Equal("true", HostValue(windowsAuth));

            Assert.Equal(0, RunMain("DVWEBSiteConfig", "SQL01", "f"));
            doc = Load(webConfig);
            Assert.Equal("Forms", doc.SelectSingleNode("configuration/system.web/authentication/@mode").Value);
            Assert.Equal("*", doc.SelectSingleNode("configuration/location[@path='r']/system.web/authorization/allow/@users").Value);
            Assert.Equal("false", HostValue(windowsAuth));
            Assert.Equal("Default.aspx", HostValue("configuration/location[@path='Default Web Site/dvweb']/system.webServer/defaultDocument/files/add/@value"));
        }

        [Fact]
        public void DVWEBSiteConfigSetsBasicThenKeepsAnonymousPagesOnEachFormsRun()
        {
            const string webConfig = "inetpub/wwwroot/dvweb/web.config";

            Assert.Equal(0, RunMain("DVWEBSiteConfig", "SQL01", "b"));
            Assert.Equal("false", Load(webConfig).SelectSingleNode("configuration/ZalviRoAuthentication/@digest").Value);

            Assert.Equal(0, RunMain("DVWEBSiteConfig", "SQL01", "f"));
            Assert.Equal(0, RunMain("DVWEBSiteConfig", "SQL01", "f"));
            XmlDocument doc = Load(webConfig);
            Assert.Equal("*", doc.SelectSingleNode("configuration/location[@path='WebQuery.ashx']/system.web/authorization/allow/@users").Value);
            Assert.Equal("*", doc.SelectSingleNode("configuration/location[@path='r']/system.web/authorization/allow/@users").Value);
        }

        [Fact]
        public void DVWEBIISCheckReportsMissingIisThenPasses()
        {
            InstallIis(false);
            Assert.Equal(-1, RunMain("DVWEBIISCheck"));
            InstallIis(true);
            Assert.Equal(0, RunMain("DVWEBIISCheck"));
        }

        [Fact]
        public void DVWEBIISCheckWithoutWindowsProvidersReportsMissingWindows()
        {
            string host = Path.Combine(_root, "inetsrv/config/applicationHost.config");
            var doc = new XmlDocument();
            doc.Load(host);
            XmlNode providers = doc.SelectSingleNode("//windowsAuthentication/providers");
            providers.ParentNode.RemoveChild(providers);
            doc.Save(host);
            Assert.Equal(1, RunMain("DVWEBIISCheck"));
        }

        [Fact]
        public void DVWEBIISCheckWithAnonymousDisabledReportsMissingAnonymous()
        {
            string host = Path.Combine(_root, "inetsrv/config/applicationHost.config");
            var doc = new XmlDocument();
            doc.Load(host);
            ((XmlElement)doc.SelectSingleNode("//anonymousAuthentication")).SetAttribute("enabled", "false");
            doc.Save(host);
            Assert.Equal(2, RunMain("DVWEBIISCheck"));
        }

        [Fact]
        public void EvmeDexSetsODataSiteAuthentication()
        {
            Assert.Equal(0, RunMain("EvmeDex", "", "w"));
            Assert.Equal("Windows", Load("inetpub/wwwroot/CnDOData/web.config").SelectSingleNode("configuration/system.web/authentication/@mode").Value);
            const string auth = "configuration/location[@path='Default Web Site/CnDOData']/system.webServer/security/authentication/";
            Assert.Equal("true", HostValue(auth + "anonymousAuthentication/@enabled"));
            Assert.Equal("false", HostValue(auth + "basicAuthentication/@enabled"));
            Assert.Equal("true", HostValue(auth + "windowsAuthentication/@enabled"));
        }

        class Context : IActionContext
        {
            public void Log(ActionLogLevel level, string message) { }
            public void Log(ActionLogLevel level, string format, params object[] args) { }
            public CancellationToken CancelToken { get { return CancellationToken.None; } }
            public ActionResult Result { get; } = new ActionResult();
        }

        [Fact]
        public void ServiceProfileSetsAppPoolIdentityOfConfiguredPools()
        {
            var manager = new ZalviRoServicesManager();
            var context = new Context();
            manager.FindComponents(context);
            Assert.Equal(0, context.Result.ErrorCount);

            // The built-in account's constructor looks its SID up with advapi32 (Windows only); the
            // steps for NetworkService only read its account type.
            var profile = (ServiceProfile)FormatterServices.GetUninitializedObject(typeof(ServiceProfile));
            typeof(ServiceProfile).GetProperty("AccountType").SetValue(profile, ServiceAccountType.NetworkService);
            manager.ConfigureServices(profile, context);

            Assert.Equal(0, context.Result.ErrorCount);
            Assert.Equal("NetworkService", HostValue("configuration/system.applicationHost/applicationPools/add[@name='DVWEB']/processModel/@identityType"));
            Assert.Equal(2, context.Result.NotFoundCount); // NoSuchPool, and the task manager that is not installed
        }
    }
}
