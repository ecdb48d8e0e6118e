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
    /// </summary>
    public class TestFramework : XunitTestFramework
    {
        public TestFramework(IMessageSink messageSink) : base(messageSink)
        {
            HttpEncoder.Current = new HttpEncoder();
        }
    }
}
