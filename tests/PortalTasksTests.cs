// OUT OF THE BUILD (.wait): setting HttpContext.Current with a session makes Mono install the System.Web configuration
// system for the whole test process, after which PortalTests (Global reading tests/App.config) fails; these tests
// need a hosted site (or a way to keep the config system) before they can join run-tests.sh.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml.Linq;
using Xunit;
using DVBLL;
using DVWEB;
using ZalviRo.Driver.Interop.Secure;

namespace Backend.Tests
{
    /// <summary>
    /// The portal's tasks and schedules (issue 23): the pages' classes, DWTasks and the task manager they call,
    /// signed in through the Driver service (130), with a menu whose shared folder holds a project of the engine
    /// stand-in. The licence check of the pages' PreInit is not passed: the tests enter behind it.
    /// </summary>
    [Collection("Driver service")]
    public class PortalTasksTests : IDisposable
    {
        readonly string _id = Guid.NewGuid().ToString("N").Substring(0, 8);
        readonly string _menuPath = Path.Combine(Path.GetTempPath(), "PortalTasks" + Guid.NewGuid().ToString("N"));
        readonly DVUser _user;
        readonly DVMenuSharedFolderItem _reports;

        public PortalTasksTests()
        {
            ExportExample.Program.CreateProject(Path.Combine(_menuPath, "Reports"));
            string company = "Tasks" + _id;
            using (var companies = new ZalviroCompaniesManagement())
            using (var users = new ZalviroUsersManagement())
            using (var groups = new ZalviroGroupsManagement())
            using (var links = new ZalviroUsersGroupsManagement())
            using (var menus = new ZalviroMenusManagement())
            {
                companies.InitConnection("admin", "k1");
                users.InitConnection("admin", "k1");
                groups.InitConnection("admin", "k1");
                links.InitConnection("admin", "k1");
                menus.InitConnection("admin", "k1");
                companies.AddNewCompany(company, true);
                users.AddNewUser(company, "planner" + _id, "Planner", "pw", true, false, false);
                groups.AddNewGroup(company, "Planners", true, false, "Planners");
                links.AddUserToGroup(company, "Planners", "planner" + _id);
                menus.AddNewMenu(company, "Reports" + _id, _menuPath, 0);
                groups.AddMenuToGroup(company, "Planners", "Reports" + _id);
            }
            _user = new DVUser(20, "planner" + _id, "127.0.0.1", "pw", "s" + _id, "k2", DVSecurity.AuthMode.ZALVIRO, company);
            _reports = (DVMenuSharedFolderItem)_user.DVMenus.Single().MenuItems.Single();
            SignedIn("/Tasks/Tasks.aspx", "");
        }

        public void Dispose()
        {
            DVTaskManager tm = DWTasks.TaskManager;
            foreach (DVScheduleItem s in tm.ScheduleItems.ToList())
                tm.DeleteSchedule(s.ScheduleName);
            foreach (DVTaskItem t in tm.TaskItems.ToList())
                tm.DeleteTask(t.TaskName);
            HttpContext.Current = null;
            Directory.Delete(_menuPath, true);
        }

        /// <summary>A request of the signed-in user, as the portal's session holds him.</summary>
        HttpContext SignedIn(string path, string query)
        {
            // the site's virtual path as the ASP.NET host gives it (the same as BaseLibrariesTests gives)
            AppDomain.CurrentDomain.SetData(".appVPath", "/site");
            var context = new HttpContext(new HttpRequest("", "http://127.0.0.1/site" + path, query), new HttpResponse(new StringWriter()));
            SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("s" + _id,
                new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
            HttpContext.Current = context;
            DWState.SetDVUserNOExtraStuff(_user);
            return context;
        }

        DVSQLTaskItem SqlTask(string name, string sql)
        {
            return new DVSQLTaskItem { TaskName = name, TaskOwner = _user.User, Datasource = "PortalTasksTests", Sql = sql };
        }

        /// <summary>Sets each control the page declares (as its markup would) and returns the page.</summary>
        static T PageWithControls<T>() where T : Page, new()
        {
            var page = new T();
            foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (typeof(Control).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(page, Activator.CreateInstance(f.FieldType));
            return page;
        }

        static object Call(object page, string method, params object[] args)
        {
            return page.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).Invoke(page, args);
        }

        static TControl Control<TControl>(object page, string field)
        {
            return (TControl)page.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(page);
        }

        [Fact]
        public void ExportTaskScheduledAndRunNowWritesTheRowsOfItsParameterValueToXlsx()
        {
            var task = new DVExportTaskItem
            {
                TaskName = "Customers " + _id, TaskOwner = _user.User, User = _user.User, MenuAlias = "Reports" + _id,
                MenuItemId = _reports.Id, RelativePath = "sales.wfv", VisionItemType = DVFileItemType.Query, VisionItem = "Customers"
            };
            task.SetParamValue("country", "FR");
            task.SetExportToFile((long)DVTaskExportType.OtherFormat, "XLSX", "Reports" + _id, _reports.Id, "[out/customers.xlsx]Data", "");
            DWTasks.TaskManager.SaveTask(task, null);
            var schedule = new DVScheduleItem { ScheduleName = "Nightly " + _id };
            schedule.jobs.Add(task.TaskName);
            DWTasks.TaskManager.SaveSchedule(schedule, null);

            HttpContext run = SignedIn("/Tasks/RunSchedule.ashx", DVQS.BuildQS(new NameValueCollection { { DVQS.ScheduleNameKey, schedule.ScheduleName } }).Substring(1));
            new DVWEB.Tasks_RunSchedule().ProcessRequest(run);
            run.Response.Flush();

            Assert.Contains("\"Status\" : \"OK\"", ((StringWriter)run.Response.Output).ToString());
            List<string[]> rows = ExportExample.Program.ReadSheet(Path.Combine(_menuPath, "Reports", "out", "customers.xlsx"));
            Assert.Equal(new[] { "id", "name", "born", "amount" }, rows[0]);
            Assert.Equal(new[] { "Ada", "Cyd" }, rows.Skip(1).Select(r => r[1]));
            Assert.Equal(DWTasks.SCH_STATUS_READY, DWTasks.TaskManager.GetScheduleItem(schedule.ScheduleName).Status);
        }

        [Fact]
        public void TasksAreListedEditedAndDeletedThroughTheTasksPage()
        {
            DWTasks.TaskManager.SaveTask(SqlTask("Weekly " + _id, "SELECT 1"), null);
            Assert.Equal(new[] { "Weekly " + _id }, DWTasks.GetGridTaskItems(null).Select(t => t.TaskName));

            DVSQLTaskItem edited = (DVSQLTaskItem)DWTasks.TaskManager.GetTaskItem("Weekly " + _id);
            edited.TaskName = "Monthly " + _id;
            edited.Sql = "SELECT 2";
            DWTasks.TaskManager.SaveTask(edited, "Weekly " + _id);
            Assert.Equal("SELECT 2", ((DVSQLTaskItem)DWTasks.TaskManager.GetTaskItem("Monthly " + _id)).Sql);
            Assert.Single(DWTasks.GetGridTaskItems(_id));

            var page = PageWithControls<DVWEB_Tasks_Tasks>();
            Call(page, "gridTaskItems_RowCommand", null, new GridViewCommandEventArgs(null, new CommandEventArgs("DeleteTask", "Monthly " + _id)));
            Assert.Empty(DWTasks.GetGridTaskItems(null));
        }

        [Fact]
        public void ImportOfTasksFromAFileBringsThemBack()
        {
            DWTasks.TaskManager.SaveTask(SqlTask("Archive " + _id, "SELECT 1"), null);
            var schedule = new DVScheduleItem { ScheduleName = "Sunday " + _id };
            schedule.jobs.Add("Archive " + _id);
            DWTasks.TaskManager.SaveSchedule(schedule, null);
            // the file: this user's part of the scheduler's document
            XDocument doc = XDocument.Load(DVTaskManager.SchedulerFilePath);
            doc.Root.Element("jobs").Elements().Where(j => (string)j.Element("owner") != _user.User).Remove();
            doc.Root.Element("tasks").Elements().Where(t => !((string)t.Element("taskname")).EndsWith(_id)).Remove();
            string file = Path.Combine(_menuPath, "tasks.xml");
            doc.Save(file);
            DWTasks.TaskManager.DeleteSchedule("Sunday " + _id);
            DWTasks.TaskManager.DeleteTask("Archive " + _id);
            Assert.Empty(DWTasks.GetGridTaskItems(null));

            string xml = File.ReadAllText(file);
            DWTasks.TaskManager.PrepareXMLTasksToImport(xml, ref xml, "http://127.0.0.1/Display.aspx", 0, 0);
            DWTasks.TaskManager.ImportXMLTasks(xml);

            Assert.Equal("SELECT 1", ((DVSQLTaskItem)DWTasks.TaskManager.GetTaskItem("Archive " + _id)).Sql);
            Assert.Equal(new[] { "Archive " + _id }, DWTasks.TaskManager.GetScheduleItem("Sunday " + _id).TaskItems.Select(t => t.TaskName));
        }

        [Fact]
        public void ScheduleWithAnEmptyNameIsRefusedWithThePagesMessage()
        {
            var page = PageWithControls<DVWEB_Tasks_Schedule>();
            Control<TextBox>(page, "txtStartDateTime").Text = DateTime.Now.ToString();
            Control<TextBox>(page, "txtEndDate").Text = DateTime.Today.ToString();
            foreach (string box in new[] { "txtRunEverynDay", "txtRunEverynWeek", "txtMonthDay" })
                Control<TextBox>(page, box).Text = "1";
            foreach (string list in new[] { "ddlFrequency", "ddlMonthWeek", "ddlMonthDay" })
            {
                Control<DropDownList>(page, list).Items.Add("1");
                Control<DropDownList>(page, list).SelectedValue = "1";
            }
            Control<TextBox>(page, "txtRunAs").Text = "SYSTEM";

            Call(page, "SaveSchedule");

            Assert.Equal(string.Format(Resources.Tasks.ErrorSavingSchedule, "The schedule has no name."), Control<ZalviRo.Web.UI.Controls.HighlightLabel>(page, "labScheduleError").Text);
            Assert.Empty(DWTasks.TaskManager.ScheduleItems);
        }
    }
}
