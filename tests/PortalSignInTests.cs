using System.IO;
using System.Linq;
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
        public void DVUserSignsInWithTheRightPasswordAndIsRefusedAWrongOne()
        {
            DriverServiceCollection.WithinSeconds(60, SignInWithTheRightPasswordAndAWrongOne);
        }

        private static void SignInWithTheRightPasswordAndAWrongOne()
        {
            DVUser signedIn = PortalSignIn.SignIn("Portal", "webuser", "s3cret");
            Assert.Equal("webuser", signedIn.User);
            Assert.False(signedIn.IsAdministrator);

            Assert.Null(new DVUser(20, "webuser", "127.0.0.1", "guess", "session2", "p3", DVSecurity.AuthMode.ZALVIRO, "Portal").User);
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
