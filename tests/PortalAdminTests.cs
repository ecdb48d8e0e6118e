using System.Linq;
using DVBLL;
using Xunit;
using ZalviRo.Driver.Interop.Secure;

namespace Backend.Tests
{
    /// <summary>The portal's security administration (DVBLL.DVSecure) through 070's client and the Driver service.</summary>
    [Collection("Driver service")]
    public class PortalAdminTests
    {
        private static DVUser SignIn(string company, string user, string password)
        {
            using (var companies = new ZalviroCompaniesManagement())
            using (var users = new ZalviroUsersManagement())
            {
                companies.InitConnection("admin", "a1");
                users.InitConnection("admin", "a1");
                companies.AddNewCompany(company, true);
                users.AddNewUser(company, user, user, password, true, false, false);
            }
            return new DVUser(20, user, "127.0.0.1", password, "s-" + company, "a2", DVSecurity.AuthMode.ZALVIRO, company);
        }

        [Fact]
        public void AnAdministratorCreatesAUserAndAGroupGivesARightAndAPlainUserLosesAndGainsAMenu()
        {
            const string co = "Admin24";
            DVUser admin = SignIn(co, "boss", "b0ss-pwd");
            using (var rights = new ZalviroRightsManagement())
            {
                rights.InitConnection("admin", "a1");
                rights.AddNewRight(co, "Publish24", "Allow", "*");
            }

            DVSecure.AddNewUser(admin, co, "plain", "Plain", "pl41n-pwd", true, false, false);
            DVSecure.AddNewGroup(admin, co, "Sales", "sales people", true, false);
            DVSecure.UpdateUserGroups(admin, co, "plain", new[] { "Sales" });
            DVSecure.UpdateUserRights(admin, co, "plain", new[] { new ZalviRoRight { RightName = "Publish24", Action = "Allow", Resources = new[] { "*" } } });
            int menuID = DVSecure.AddNewMenu(admin, co, "Reports", "/menus/reports.wmu");
            DVSecure.UpdateGroupMenus(admin, co, "Sales", new[] { "Reports" });

            Assert.Contains("plain", DVSecure.GetSecureUsers(admin, co).Select(u => u.UserID));
            Assert.Equal(new[] { "plain" }, DVSecure.GetSecureGroupUsers(admin, co, "Sales"));
            Assert.Equal("Allow", DVSecure.GetSecureUserRights(admin, co, "plain").Single(r => r.RightName == "Publish24").Action);
            Assert.Equal(new[] { "Reports" }, DVSecure.GetSecureGroupsMenus(admin, co, DVSecure.GetSecureUserGroups(admin, co, "plain")).Select(m => m.MenuAlias));

            DVSecure.UpdateUserGroups(admin, co, "plain", new string[0]);
            Assert.Empty(DVSecure.GetSecureGroupsMenus(admin, co, DVSecure.GetSecureUserGroups(admin, co, "plain")));
            DVSecure.UpdateUserGroups(admin, co, "plain", new[] { "Sales" });
            Assert.Equal(new[] { menuID }, DVSecure.GetSecureGroupsMenus(admin, co, DVSecure.GetSecureUserGroups(admin, co, "plain")).Select(m => m.MenuID));
        }
    }
}
