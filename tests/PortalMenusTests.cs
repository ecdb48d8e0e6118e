using System;
using System.IO;
using System.Linq;
using System.Web;
using Xunit;
using DVBLL;
using DVWEB;
using ZalviRo.Driver.Interop.Secure;

namespace Backend.Tests
{
    /// <summary>
    /// The portal's menus (issue 22): a project's queries in a shared folder, found as the client tree's
    /// service asks DWDisplay for them, for a user signed in through the Driver service; the short URLs.
    /// </summary>
    [Collection("Driver service")]
    public class PortalMenusTests
    {
        [Fact]
        public void TheTreeFindsTheQueriesOfAProjectInASharedFolderAndRefusesAMissingItem()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                string menuPath = Path.Combine(Path.GetTempPath(), "PortalTree" + System.Guid.NewGuid().ToString("N"));
                Directory.CreateDirectory(Path.Combine(menuPath, "Sales"));
                File.WriteAllText(Path.Combine(menuPath, "Sales", "sales.wfv"), "<project database=\"sales.db\" alias=\"SALES\">"
                    + "<query name=\"Customers\"><sql>SELECT 1</sql></query><query name=\"Orders\"><sql>SELECT 2</sql></query><report name=\"By country\" /></project>");
                try
                {
                    using (var companies = new ZalviroCompaniesManagement())
                    using (var users = new ZalviroUsersManagement())
                    using (var groups = new ZalviroGroupsManagement())
                    using (var links = new ZalviroUsersGroupsManagement())
                    using (var menus = new ZalviroMenusManagement())
                    {
                        companies.InitConnection("admin", "t1");
                        users.InitConnection("admin", "t1");
                        groups.InitConnection("admin", "t1");
                        links.InitConnection("admin", "t1");
                        menus.InitConnection("admin", "t1");
                        companies.AddNewCompany("PortalTree", true);
                        users.AddNewUser("PortalTree", "builder", "Builder", "pw", true, false, false);
                        groups.AddNewGroup("PortalTree", "Builders", true, false, "Builders");
                        links.AddUserToGroup("PortalTree", "Builders", "builder");
                        menus.AddNewMenu("PortalTree", "BuildMenu", menuPath, 0);
                        groups.AddMenuToGroup("PortalTree", "Builders", "BuildMenu");
                    }
                    var user = new DVUser(20, "builder", "127.0.0.1", "pw", "menus", "t2", DVSecurity.AuthMode.ZALVIRO, "PortalTree");

                    DVMenu menu = null; DVMenuSharedFolderItem shared = null; DVMenuItem item = null, leafItem = null; DVFileItem file = null, leaf = null;
                    DWDisplay.GetMenuItem(user, user.DVMenus, "BuildMenu", "1", "sales.wfv", "vision", ((int)DVFileItemType.fitQueriesFolder).ToString(), null, true,
                        ref menu, ref shared, ref item, ref file, ref leaf, ref leafItem);
                    Assert.Equal(new[] { "Customers", "Orders" }, leaf.Items.Select(i => i.DisplayName));
                    Assert.Equal(DVFileItemType.fitQuery, leaf.Items[0].Type);

                    var ex = Assert.Throws<System.Exception>(() => DWDisplay.GetMenuItem(user, user.DVMenus, "BuildMenu", "9", null, null, null, null, true,
                        ref menu, ref shared, ref item, ref file, ref leaf, ref leafItem));
                    Assert.Equal("The menu item is not valid!", ex.Message);
                }
                finally
                {
                    Directory.Delete(menuPath, true);
                }
            });
        }

        [Fact]
        public void AShortUrlAnswersItsLongUrlAndAnUnknownOneTheNotFoundPage()
        {
            // System.Web's runtime, once touched, makes a domain's configuration the web one (other classes then miss the
            // tests' connection strings): the handler runs in a domain of its own.
            AppDomain domain = TestDomain.Create("PortalMenusShortUrl");
            try
            {
                domain.DoCallBack(AskAShortUrlAndAnUnknownOne);
                string longUrl = (string)domain.GetData("longUrl");
                Assert.Equal((string)domain.GetData("shortUrl"), (string)domain.GetData("lookedUp"));
                Assert.Equal(400, (int)domain.GetData("unknownStatus"));
                Assert.Equal(301, (int)domain.GetData("status"));
                Assert.Equal(longUrl, (string)domain.GetData("location"));
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        static void AskAShortUrlAndAnUnknownOne()
        {
            string longUrl = "http://localhost/Menus/Query.ashx?m=BuildMenu&id=1&format=WebQuery";
            string shortUrl = Global.TempShortUrlCache.CreateShortUrl(longUrl);
            AppDomain.CurrentDomain.SetData("longUrl", longUrl);
            AppDomain.CurrentDomain.SetData("shortUrl", shortUrl);
            AppDomain.CurrentDomain.SetData("lookedUp", Global.TempShortUrlCache.LookupShortUrl(longUrl));

            var response = new HttpResponse(new StringWriter());
            new ShortUrl().ProcessRequest(new HttpContext(new HttpRequest("", shortUrl.Replace("u=", "u=x"), ""), response));
            AppDomain.CurrentDomain.SetData("unknownStatus", response.StatusCode);

            response = new HttpResponse(new StringWriter());
            try { new ShortUrl().ProcessRequest(new HttpContext(new HttpRequest("", shortUrl, ""), response)); }
            catch (System.Threading.ThreadAbortException) { System.Threading.Thread.ResetAbort(); }
            AppDomain.CurrentDomain.SetData("status", response.StatusCode);
            AppDomain.CurrentDomain.SetData("location", response.RedirectLocation);
        }
    }
}
