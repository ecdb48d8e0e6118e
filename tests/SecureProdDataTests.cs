using System;
using System.IO;
using System.Linq;
using Xunit;
using ZalviRo.Driver.WCF;
using ZalviRo.Secure.ProdData;
using ZalviRo.Secure.UserManagement;

namespace Backend.Tests
{
    /// <summary>
    /// 066: a user's groups and secured menus, resolved through the security server (the
    /// stand-in over the CnDBAI database, its own SQLite file here). Runs in its own domain with
    /// the tests' config file: another class makes the main domain look like a hosted site.
    /// </summary>
    [Collection("Entity Framework")] // two EF6 code-first models built at once (DbModelBuilder) were seen to abort Mono (class.c): one at a time
    public class SecureProdDataTests
    {
        [Fact]
        public void AUsersGroupsAndMenusComeFromTheSecurityDatabase()
        {
            var setup = new AppDomainSetup
            {
                ApplicationBase = AppDomain.CurrentDomain.BaseDirectory,
                ConfigurationFile = typeof(SecureProdDataTests).Assembly.Location + ".config"
            };
            AppDomain domain = AppDomain.CreateDomain("SecureProdDataTests", null, setup);
            try
            {
                var security = (Security)domain.CreateInstanceAndUnwrap(typeof(Security).Assembly.FullName, typeof(Security).FullName);
                string[] groups, menus;
                UserAndAuthenticationMode.AuthMode authMode = security.GroupsAndMenus("jdoe", out groups, out menus);

                Assert.Equal(new[] { "Sales" }, groups);
                Assert.Equal(UserAndAuthenticationMode.AuthMode.ZALVIRO, authMode);
                Assert.Equal(new[] { "Sales reports" }, menus);
            }
            finally
            {
                AppDomain.Unload(domain);
            }
        }

        public class Security : MarshalByRefObject
        {
            public UserAndAuthenticationMode.AuthMode GroupsAndMenus(string user, out string[] groups, out string[] menus)
            {
                File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CnDBAI.066.db"));
                using (var context = new CnDBAIEntities())
                {
                    context.User_Domain_Links.Add(new User_Domain_Links { CompanyID = 1, User_Domain = "Sales", User_ID = user });
                    context.Menus.Add(new ZalviRo.Driver.WCF.Menus { MenuID = 7, CompanyID = 1, MenuPath = "/menus/sales.wmu", Description = "Sales reports", Type = 1 });
                    context.Menus.Add(new ZalviRo.Driver.WCF.Menus { MenuID = 8, CompanyID = 1, MenuPath = "/menus/stock.wmu", Description = "Stock", Type = 1 });
                    context.Menu_Links.Add(new Menu_Links { CompanyID = 1, User_Domain = "Sales", MenuID = 7 });
                    context.SaveChanges();
                }

                var userAndGroups = new UserAndGroups(user);
                groups = userAndGroups.Groups;
                menus = new ZalviRo.Secure.ProdData.Menus.Menus(userAndGroups).AsEnumerable().Select(menu => menu.MenuDescription).ToArray();
                return userAndGroups.AuthMode;
            }
        }
    }
}
