using System.IO;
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
            using (var companies = new ZalviroCompaniesManagement())
            using (var users = new ZalviroUsersManagement())
            {
                companies.InitConnection("admin", "p1");
                users.InitConnection("admin", "p1");
                companies.AddNewCompany("Portal", true);
                users.AddNewUser("Portal", "webuser", "Web", "s3cret", true, false, false);
            }

            var signedIn = new DVUser(20, "webuser", "127.0.0.1", "s3cret", "session1", "p2", DVSecurity.AuthMode.ZALVIRO, "Portal");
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
                    using (var companies = new ZalviroCompaniesManagement())
                    using (var users = new ZalviroUsersManagement())
                    using (var groups = new ZalviroGroupsManagement())
                    using (var links = new ZalviroUsersGroupsManagement())
                    using (var menus = new ZalviroMenusManagement())
                    {
                        companies.InitConnection("admin", "m1");
                        users.InitConnection("admin", "m1");
                        groups.InitConnection("admin", "m1");
                        links.InitConnection("admin", "m1");
                        menus.InitConnection("admin", "m1");
                        companies.AddNewCompany("PortalMenus", true);
                        users.AddNewUser("PortalMenus", "reader", "Reader", "pw", true, false, false);
                        groups.AddNewGroup("PortalMenus", "Sales", true, false, "Sales");
                        links.AddUserToGroup("PortalMenus", "Sales", "reader");
                        menus.AddNewMenu("PortalMenus", "SalesMenu", menuPath, 0);
                        menus.AddNewMenu("PortalMenus", "OtherMenu", menuPath, 0);
                        groups.AddMenuToGroup("PortalMenus", "Sales", "SalesMenu");
                    }

                    var user = new DVUser(20, "reader", "127.0.0.1", "pw", "session3", "m2", DVSecurity.AuthMode.ZALVIRO, "PortalMenus");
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
}
