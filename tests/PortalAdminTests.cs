using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI.WebControls;
using DVBLL;
using DVWEB;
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
                rights.AddNewRight(co, "Publish24", "publishing", "[*]");   // description, then the resource types in brackets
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
            DVSecure.ApplySecurity(admin);   // the engine's data files follow the security database
        }

        private static string Request(string page, DVUser user, Action<HttpContext> run)
        {
            return PortalSite.Request(page, "", user, run);
        }

        [Fact]
        public void AnRssFeedAddedByTheAdministratorIsReadFromTheRssHandler()
        {
            DVUser admin = SignIn("__defaultZalviRoCompany", "rssboss", "r55-pwd");
            string rss = Request("RSS.ashx", admin, context =>
            {
                int id = DWRSSItems.InsertRSS(new JSRSSItem { pubdate = "2026-12-01 09:30", title = "Q4 closing", description = "the closing dates", link = "http://127.0.0.1/q4", imageurl = "", category = "finance", groups = "" });
                if (!DWRSSItems.GetAllRSSItems().Rows.Cast<System.Data.DataRow>().Any(r => (int)r["RssID"] == id)) throw new InvalidOperationException("not added");
                new RSS().ProcessRequest(context);
            });
            Assert.Contains("<title>Q4 closing</title>", rss);
            Assert.Contains("<link>http://127.0.0.1/q4</link>", rss);
        }

        /// <summary>The password control's own OK: the old password, the new one typed twice.</summary>
        private static void ChangePassword(string oldPwd, string newPwd)
        {
            var control = new ChangePwdControl();
            Action<string, object> set = (name, value) => typeof(ChangePwdControl).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(control, value);
            set("txtOldPwd", new TextBox { Text = oldPwd });
            set("txtNewPwd", new TextBox { Text = newPwd });
            set("txtConfirmNewPwd", new TextBox { Text = newPwd });
            set("labError", new ZalviRo.Web.UI.Controls.HighlightLabel());
            set("butChangePwd", new ZalviRo.Web.UI.Controls.ModernButton());
            set("panNewPassword", new Panel());
            typeof(ChangePwdControl).GetMethod("OK_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { control, EventArgs.Empty });
        }

        private static bool SignsIn(string user, string password)
        {
            return new DVUser(20, user, "127.0.0.1", password, "s-" + password, "a4", DVSecurity.AuthMode.ZALVIRO, string.Empty).User != null;
        }

        [Fact]
        public void APasswordChangeRefusesAnEmptyOrTooShortPasswordAndChangesAGoodOne()
        {
            using (var users = new ZalviroUsersManagement())
            {
                users.InitConnection("admin", "a1");
                users.AddNewUser(string.Empty, "pwduser", "Pwd", "old-pwd1", true, false, false);
            }
            DVUser user = new DVUser(20, "pwduser", "127.0.0.1", "old-pwd1", "s-pwd", "a3", DVSecurity.AuthMode.ZALVIRO, string.Empty);
            string empty, tooShort, good;
            // the engine's folder, where the control finds chgpwd.exe: here the tests' own (stubs/chgpwd is built there)
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(@"SOFTWARE\DataSet\General"))
            {
                object before = key.GetValue("Installation Path");
                key.SetValue("Installation Path", AppDomain.CurrentDomain.BaseDirectory);
                key.Flush();
                try
                {
                    empty = Request("Parameters/Identification.aspx", user, context => ChangePassword("old-pwd1", ""));
                    tooShort = Request("Parameters/Identification.aspx", user, context => ChangePassword("old-pwd1", "abc"));
                    Assert.True(SignsIn("pwduser", "old-pwd1"));
                    good = Request("Parameters/Identification.aspx", user, context => ChangePassword("old-pwd1", "n3w-pwd9"));
                }
                finally
                {
                    if (before == null) key.DeleteValue("Installation Path");
                    else key.SetValue("Installation Path", before);
                }
            }
            Assert.Equal(string.Empty, empty);
            Assert.Contains("The new password is too short", tooShort);
            Assert.Equal(string.Empty, good);
            Assert.False(SignsIn("pwduser", "old-pwd1"));
            Assert.True(SignsIn("pwduser", "n3w-pwd9"));
        }

        [Fact]
        public void ADataSourceLoginAddedOnTheIdentificationPageIsReadBack()
        {
            using (var users = new ZalviroUsersManagement())
            {
                users.InitConnection("admin", "a1");
                users.AddNewUser(string.Empty, "dsuser", "Ds", "d5-pwd12", true, false, false);
            }
            DVUser user = new DVUser(20, "dsuser", "127.0.0.1", "d5-pwd12", "s-ds", "a5", DVSecurity.AuthMode.ZALVIRO, string.Empty);
            string shown = null;
            DriverServiceCollection.WithinSeconds(60, () => shown = Request("Parameters/Identification.aspx", user, context =>
            {
                // the logins control's Add, with the new login typed in its item control
                var item = new DataSourceLoginItemControl();
                Action<object, string, object> set = (o, name, value) => o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(o, value);
                set(item, "ddlDataSource", new DropDownList());
                set(item, "txtUserID", new TextBox { Text = "sales-reader" });
                set(item, "txtPassword", new TextBox { Text = "r34der" });
                item.DataSource = "Sales DB";
                var control = new DataSourceLoginsControl();
                set(control, "DataSourceLoginItemControl1", item);
                set(control, "labError", new ZalviRo.Web.UI.Controls.HighlightLabel());
                set(control, "gridDataSourceLogins", new ZalviRo.Web.UI.Controls.GridView());
                typeof(DataSourceLoginsControl).GetMethod("Add_Click", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(control, new object[] { control, EventArgs.Empty });
                context.Response.Write(string.Join(";", DWDataSourceLoginItems.GetDataSourceLoginItems().Select(l => l.DataSource + "=" + l.UserID)));
            }));
            Assert.True(shown == "Sales DB=sales-reader", shown);
        }

        [Fact]
        public void TheSecurityPagesWebMethodsCreateAUser()
        {
            DVUser admin = SignIn("Secure24", "secboss", "s3c-pwd");
            string shown = null;
            DriverServiceCollection.WithinSeconds(60, () => shown = Request("Secure/Secure.aspx", admin, context =>
            {
                // as the page's script does: a new user's form, filled in, then saved as a new user
                SecureUserInfos infos = DVWEB_Secure_Secure.GetNewUserInfos("Secure24");
                infos.UserName = "webuser";
                infos.UserLastName = "Web User";
                infos.UserPassword = "w3b-pwd1";
                DVWEB_Secure_Secure.UpdateUserInfos("Secure24", string.Empty, infos, true, false);
                context.Response.Write(DVWEB_Secure_Secure.GetUserInfos("Secure24", "webuser").UserLastName);
            }));
            Assert.True(shown == "Web User", shown);
            Assert.Contains("webuser", DVSecure.GetSecureUsers(admin, "Secure24").Select(u => u.UserID));
        }
    }
}
