using System.IO;
using System.Security.Cryptography;
using System.Web.Util;
using Microsoft.Win32;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: Xunit.TestFramework("Backend.Tests.TestFramework", "Backend.Tests")]

namespace Backend.Tests
{
    /// <summary>
    /// xunit's framework, which first gives System.Web its default encoder. Under Mono the first HttpUtility call
    /// that decodes (ParseQueryString, HtmlDecode, as the OAuth2, Google and Power BI clients make) looks up the
    /// encoder in the web configuration: that starts HttpRuntime, and from then on ConfigurationManager in this
    /// domain reads the web configuration instead of the tests' App.config. With the encoder set, nothing is looked up.
    /// It also makes DPAPI's keys before any test runs: Mono makes the key pair of a scope (a file under
    /// ~/.config/.mono/keypairs or /usr/share/.mono/keypairs) at its first use, unlocked, so on a machine without
    /// them test classes that protect data at the same time each made a key of their own and the last one written
    /// stayed (the data another had protected no longer unprotected: "Invalid data").
    /// And it writes the product's folder D7VISION_PATH in the machine's environment (HKLM), as the installer does,
    /// before any test runs: the drivers read it when their class is first used, in test domains of their own, and
    /// Mono's registry keeps a key's values per domain, so a test writing it while another domain read it failed
    /// with a sharing violation, and a key left without the value gave those drivers a null folder.
    /// </summary>
    public class TestFramework : XunitTestFramework
    {
        public TestFramework(IMessageSink messageSink) : base(messageSink)
        {
            HttpEncoder.Current = new HttpEncoder();
            foreach (var scope in new[] { DataProtectionScope.CurrentUser, DataProtectionScope.LocalMachine })
                ProtectedData.Protect(new byte[] { 0 }, null, scope);
            using (var key = Registry.LocalMachine.CreateSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\Environment"))
                if (key.GetValue("D7VISION_PATH") == null)
                    key.SetValue("D7VISION_PATH", Path.Combine(Path.GetTempPath(), "d7vision"));
        }
    }
}
