using System.Security.Cryptography;
using System.Web.Util;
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
    /// </summary>
    public class TestFramework : XunitTestFramework
    {
        public TestFramework(IMessageSink messageSink) : base(messageSink)
        {
            HttpEncoder.Current = new HttpEncoder();
            foreach (var scope in new[] { DataProtectionScope.CurrentUser, DataProtectionScope.LocalMachine })
                ProtectedData.Protect(new byte[] { 0 }, null, scope);
        }
    }
}
