using System;
using System.IO;
using System.Linq;
using Xunit;
using ZalviRo.Driver.WCF;
using ZalviRo.Secure.ProdData;
using ZalviRo.Secure.ProdData.Permissions;
using ZalviRo.Secure.ProdData.Properties;
using ZalviRo.Secure.UserManagement;

namespace Backend.Tests
{
    /// <summary>
    /// 066: a user's groups, secured menus, permissions and properties, resolved through the security
    /// server (the stand-in over the CnDBAI database, its own SQLite file here). Runs in its own domain
    /// with the tests' config file: another class makes the main domain look like a hosted site. One
    /// domain for the class, on one database: under Mono, SQLite in a second domain after the first
    /// is unloaded finds no tables and then aborts the process.
    /// </summary>
    [Collection("Entity Framework")] // two EF6 code-first models built at once (DbModelBuilder) were seen to abort Mono (class.c): one at a time
    public class SecureProdDataTests : IClassFixture<SecureProdDataTests.SecurityDomain>
    {
        readonly Security security;

        public SecureProdDataTests(SecurityDomain domain)
        {
            security = domain.Instance;
        }

        public class SecurityDomain : OwnDomain<Security>
        {
            public SecurityDomain() : base("SecureProdDataTests")
            {
                Instance.Seed();
            }
        }

        [Fact]
        public void AUsersGroupsAndMenusComeFromTheSecurityDatabase()
        {
            string[] groups, menus;
            UserAndAuthenticationMode.AuthMode authMode = security.GroupsAndMenus("jdoe", out groups, out menus);

            Assert.Equal(new[] { "Sales" }, groups);
            Assert.Equal(UserAndAuthenticationMode.AuthMode.ZALVIRO, authMode);
            Assert.Equal(new[] { "Sales reports" }, menus);
        }

        [Fact]
        public void PermissionRulesOfAGroupAllowItsMembersAndAnAdministratorIsAllowedAll()
        {
            // "_P Pivot_Create" = Allow(Group.Sales), "_P Dashboard_Create" not granted
            Assert.Equal(new[] { FlatAccess.Allowed, FlatAccess.Denied }, security.Access("jdoe", FlatPermissions.PivotCreate, FlatPermissions.DashboardCreate));
            Assert.Equal(new[] { FlatAccess.Denied, FlatAccess.Denied }, security.Access("asmith", FlatPermissions.PivotCreate, FlatPermissions.DashboardCreate));
            Assert.Equal(new[] { FlatAccess.Allowed, FlatAccess.Allowed }, security.Access("boss", FlatPermissions.PivotCreate, FlatPermissions.DashboardCreate));
        }

        [Fact]
        public void AnEmptyAllowRuleGrantsNothing()
        {
            // "_P Pivot_Create" = Allow() for Stock, bsmith's group
            Assert.Equal(new[] { FlatAccess.Denied, FlatAccess.Denied }, security.Access("bsmith", FlatPermissions.PivotCreate, FlatPermissions.DashboardCreate));
        }

        [Fact]
        public void EachPermissionCheckGetsItsOwnDefault()
        {
            // asmith has no rule for dashboards: two checks on one permissions object, each with its default
            Assert.Equal(new[] { FlatAccess.Denied, FlatAccess.Allowed }, security.AccessWithDefaults("asmith", FlatPermissions.DashboardCreate, FlatAccess.Denied, FlatAccess.Allowed));
        }

        [Fact]
        public void AUsersPropertiesHoldHisGroupsValuesThenHisOwn()
        {
            Assert.Equal(new[] { "EU", "FR" }, security.PropertyValues("jdoe", "Region"));
            Assert.Equal(new[] { "" }, security.PropertyValues("asmith", "Region"));
        }

        public class Security : MarshalByRefObject
        {
            /// <summary>
            /// A fresh database: jdoe in Sales (which sees one menu and may create pivots), asmith in no
            /// group, boss in the supervisor group Admins, bsmith in Stock (an empty pivot rule); the
            /// property Region is EU for Sales, FR for jdoe.
            /// </summary>
            public void Seed()
            {
                File.Delete(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CnDBAI.066.db"));
                using (var context = new CnDBAIEntities())
                {
                    context.User_Domains.Add(new User_Domains { CompanyID = 1, User_Domain = "Sales", Supervisor = false, Actived = true });
                    context.User_Domains.Add(new User_Domains { CompanyID = 1, User_Domain = "Admins", Supervisor = true, Actived = true });
                    context.User_Domains.Add(new User_Domains { CompanyID = 1, User_Domain = "Stock", Supervisor = false, Actived = true });
                    context.User_Domain_Links.Add(new User_Domain_Links { CompanyID = 1, User_Domain = "Sales", User_ID = "jdoe" });
                    context.User_Domain_Links.Add(new User_Domain_Links { CompanyID = 1, User_Domain = "Admins", User_ID = "boss" });
                    context.User_Domain_Links.Add(new User_Domain_Links { CompanyID = 1, User_Domain = "Stock", User_ID = "bsmith" });
                    context.Menus.Add(new ZalviRo.Driver.WCF.Menus { MenuID = 7, CompanyID = 1, MenuPath = "/menus/sales.wmu", Description = "Sales reports", Type = 1 });
                    context.Menus.Add(new ZalviRo.Driver.WCF.Menus { MenuID = 8, CompanyID = 1, MenuPath = "/menus/stock.wmu", Description = "Stock", Type = 1 });
                    context.Menu_Links.Add(new Menu_Links { CompanyID = 1, User_Domain = "Sales", MenuID = 7 });
                    context.ModParam.Add(new ModParam { N_ = 1, CompanyID = 1, Model = "##", ParamName = FlatPermissionNames.PivotCreate });
                    context.ModParam.Add(new ModParam { N_ = 2, CompanyID = 1, Model = "##", ParamName = "Region" });
                    context.ModParamValue.Add(new ModParamValue { N_ = 1, CompanyID = 1, User_Domain = "Sales", Value = "Allow(Group.Sales)" });
                    context.ModParamValue.Add(new ModParamValue { N_ = 1, CompanyID = 1, User_Domain = "Stock", Value = "Allow()" });
                    context.ModParamValue.Add(new ModParamValue { N_ = 2, CompanyID = 1, User_Domain = "Sales", Value = "EU" });
                    context.ModParamUserValue.Add(new ModParamUserValue { N_ = 2, CompanyID = 1, User_ID = "jdoe", Value = "FR" });
                    context.SaveChanges();
                }
            }

            public UserAndAuthenticationMode.AuthMode GroupsAndMenus(string user, out string[] groups, out string[] menus)
            {
                var userAndGroups = new UserAndGroups(user);
                groups = userAndGroups.Groups;
                menus = new ZalviRo.Secure.ProdData.Menus.Menus(userAndGroups).AsEnumerable().Select(menu => menu.MenuDescription).ToArray();
                return userAndGroups.AuthMode;
            }

            public FlatAccess[] Access(string user, params FlatPermissions[] permissions)
            {
                IPermissions granted = ((IPermissionsProvider)new PermissionsProvider()).GetPermissions(user);
                return permissions.Select(permission => granted.GetFlatPermissionAccess(permission, user, null)).ToArray();
            }

            public FlatAccess[] AccessWithDefaults(string user, FlatPermissions permission, params FlatAccess[] defaults)
            {
                IPermissions granted = ((IPermissionsProvider)new PermissionsProvider()).GetPermissions(user);
                return defaults.Select(defaultAccess => granted.GetFlatPermissionAccess(permission, user, null, FlatAccess.Zero, defaultAccess)).ToArray();
            }

            public string[] PropertyValues(string user, string name)
            {
                return new PropertiesProvider().GetProperties(user).GetProperties().Single(property => property.Name == name).GetValues();
            }
        }
    }
}
