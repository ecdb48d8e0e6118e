using System.IO;
using System.Web;
using Xunit;
using DVWEB;

namespace Backend.Tests
{
    /// <summary>The portal's menus (issue 22): the short URLs ShowParameters gives and /ShortUrl.ashx answers.</summary>
    public class PortalMenusTests
    {
        [Fact]
        public void AShortUrlAnswersItsLongUrlAndAnUnknownOneTheNotFoundPage()
        {
            string longUrl = "http://localhost/Menus/Query.ashx?m=BuildMenu&id=1&format=WebQuery";
            string shortUrl = Global.TempShortUrlCache.CreateShortUrl(longUrl);
            Assert.Equal(shortUrl, Global.TempShortUrlCache.LookupShortUrl(longUrl));

            var response = new HttpResponse(new StringWriter());
            new ShortUrl().ProcessRequest(new HttpContext(new HttpRequest("", shortUrl.Replace("u=", "u=x"), ""), response));
            Assert.Equal(400, response.StatusCode);

            response = new HttpResponse(new StringWriter());
            try { new ShortUrl().ProcessRequest(new HttpContext(new HttpRequest("", shortUrl, ""), response)); }
            catch (System.Threading.ThreadAbortException) { System.Threading.Thread.ResetAbort(); }
            Assert.Equal(301, response.StatusCode);
            Assert.Equal(longUrl, response.RedirectLocation);
        }
    }
}
