using System;
using System.Collections.Generic;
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
    /// The portal's tasks and schedules: the pages' classes, DWTasks and the task manager they call,
    /// signed in through the Driver service (130), with a menu whose shared folder holds a project of the engine
    /// stand-in. The licence check of the pages' PreInit is not passed: the tests enter behind it. The System.Web
    /// work runs in an application domain of the site's own (Mono switches the configuration system of the domain
    /// to the web's once a request runs), as a web server hosts the site.
    /// </summary>
    [Collection("Driver service")]
    public class PortalTasksTests : IDisposable
    {
        string _id;
        readonly string _menuPath = Path.Combine(Path.GetTempPath(), "PortalTasks" + Guid.NewGuid().ToString("N"));
        DVUser _user;
        DVMenuSharedFolderItem _reports;

        public PortalTasksTests()
        {
            ExportExample.Program.CreateProject(Path.Combine(_menuPath, "Reports"));
            // a first call to a service just started may get no answer at all: the setting up is made again, under new names
            for (int attempt = 1; ; attempt++)
                try
                {
                    SetUp();
                    break;
                }
                catch (TimeoutException) when (attempt < 3)
                {
                }
        }

        void SetUp()
        {
            _id = Guid.NewGuid().ToString("N").Substring(0, 8);
            string company = "Tasks" + _id;
            DriverServiceCollection.WithinSeconds(30, () =>
            {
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
            });
        }

        public void Dispose()
        {
            DVTaskManager tm = DVTaskManager.ReloadTaskManager(_user);
            foreach (DVScheduleItem s in tm.ScheduleItems.ToList())
                tm.DeleteSchedule(s.ScheduleName);
            foreach (DVTaskItem t in tm.TaskItems.ToList())
                tm.DeleteTask(t.TaskName);
            if (_administrator != null)
            {
                // (an administrator's list holds every user's tasks: only this test's)
                tm = DVTaskManager.ReloadTaskManager(_administrator);
                foreach (DVTaskItem t in tm.TaskItems.Where(t => t.TaskName.EndsWith(_id)).ToList())
                    tm.DeleteTask(t.TaskName);
            }
            Directory.Delete(_menuPath, true);
        }

        DVUser _administrator;

        /// <summary>An administrator of the test's company (a member of its administrators' group), signed in.</summary>
        DVUser Administrator()
        {
            string company = "Tasks" + _id;
            DriverServiceCollection.WithinSeconds(30, () =>
            {
                using (var users = new ZalviroUsersManagement())
                using (var groups = new ZalviroGroupsManagement())
                using (var links = new ZalviroUsersGroupsManagement())
                {
                    users.InitConnection("admin", "k3");
                    groups.InitConnection("admin", "k3");
                    links.InitConnection("admin", "k3");
                    users.AddNewUser(company, "chief" + _id, "Chief", "pw", true, false, false);
                    groups.AddNewGroup(company, "Chiefs", true, true, "Chiefs");
                    links.AddUserToGroup(company, "Chiefs", "chief" + _id);
                }
                _administrator = new DVUser(20, "chief" + _id, "127.0.0.1", "pw", "c" + _id, "k4", DVSecurity.AuthMode.ZALVIRO, company);
            });
            return _administrator;
        }

        /// <summary>
        /// Runs the static method of this class named (its first argument the request's context) in a request of the
        /// signed-in user, in an application domain of the site's own; returns what the request wrote.
        /// </summary>
        string InSite(string page, string query, string method, params object[] args)
        {
            return InSite(_user, page, query, method, args);
        }

        static string InSite(DVUser user, string page, string query, string method, params object[] args)
        {
            string output = PortalSite.Request(page, query, user, PortalSite.Calling(typeof(PortalTasksTests), method, args));
            if (output.Contains(PortalSite.Failed))
                throw new Xunit.Sdk.XunitException(output);
            return output;
        }

        static DVSQLTaskItem SqlTask(string owner, string name, string sql)
        {
            return new DVSQLTaskItem { TaskName = name, TaskOwner = owner, Datasource = "PortalTasksTests", Sql = sql };
        }

        /// <summary>Sets each control the page declares (as its markup would) and returns the page.</summary>
        static T PageWithControls<T>() where T : Page, new()
        {
            return WithControls(new T());
        }

        /// <summary>Sets each control the page or user control declares (as its markup would) and returns it.</summary>
        static T WithControls<T>(T parent) where T : Control
        {
            foreach (FieldInfo f in typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                if (typeof(Control).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract && f.FieldType.GetConstructor(Type.EmptyTypes) != null)
                    f.SetValue(parent, Activator.CreateInstance(f.FieldType));
            return parent;
        }

        /// <summary>The page's output-format control with its controls, its format list bound as its markup binds it.</summary>
        static OutputFormatControl FormatControl(Page page)
        {
            var format = WithControls(Control<OutputFormatControl>(page, "CtrlOutputFormat"));
            Control<RadioButtonList>(format, "radFormat").DataValueField = "Format";
            Control<RadioButtonList>(format, "radFormat").DataTextField = "Label";
            return format;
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
        public void ExportTaskCreatedThroughItsPageScheduledAndRunNowWritesTheRowsOfItsParameterValueToXlsx()
        {
            InSite("Tasks/ExportTask.aspx", DVQS.RelativePathKey + "=sales.wfv", nameof(CreateExportTask), "Customers " + _id, "Reports" + _id, _reports.Id);
            DVTaskManager tm = DVTaskManager.ReloadTaskManager(_user);
            var task = (DVExportTaskItem)tm.GetTaskItem("Customers " + _id);
            Assert.Equal(new[] { "country=FR" }, task.Params.Select(p => p.Name + "=" + p.Value));
            var schedule = new DVScheduleItem { ScheduleName = "Nightly " + _id };
            schedule.jobs.Add(task.TaskName);
            tm.SaveSchedule(schedule, null);

            string output = InSite("Tasks/RunSchedule.ashx", DVQS.ScheduleNameKey + "=" + Uri.EscapeDataString(schedule.ScheduleName), nameof(RunScheduleNow));

            Assert.Contains("\"Status\" : \"OK\"", output);
            string error = DVTaskManager.ReloadTaskManager(_user).GetTaskItem(task.TaskName).RunError;
            Assert.True(error == null, error);
            string downloaded = Path.Combine(_menuPath, "downloaded.xlsx");
            InSite("Menus/Download.ashx", DVQS.MenuAliasKey + "=Reports" + _id + "&" + DVQS.MenuItemIdKey + "=" + _reports.Id + "&" + DVQS.RelativePathKey + "=out/customers.xlsx",
                nameof(Download), downloaded, "customers.xlsx");
            List<string[]> rows = ExportExample.Program.ReadSheet(downloaded);
            Assert.Equal(new[] { "id", "name", "born", "amount" }, rows[0]);
            Assert.Equal(new[] { "Ada", "Cyd" }, rows.Skip(1).Select(r => r[1]));
            Assert.Equal(DWTasks.SCH_STATUS_READY, DVTaskManager.ReloadTaskManager(_user).GetScheduleItem(schedule.ScheduleName).Status);
        }

        /// <summary>
        /// The parameters page leaves the query (country FR, offering the engine's XLSX output) under "taskkey" and opens
        /// the page; the user names the task and its destination, a file of the shared folder, and saves it.
        /// </summary>
        static void CreateExportTask(HttpContext context, string name, string menu, int folderId)
        {
            DWState.MenuAlias = menu;
            SignInCookie(context);
            var folder = (DVMenuSharedFolderItem)DWState.DVUser.GetMenu(menu).GetMenuItem(folderId);
            var item = new DVMenuQueryItem { Id = folderId, FileName = folder.GetFullFilePath("sales.wfv", true), QueryName = "Customers", HTML = true, Formats = new[] { "XLSX" } };
            item.BaseConfigFormats["XLSX"] = "xlsx";
            item.BuildParamsList(null, null, null, 0, true, true);
            item.Params.Single(p => p.ParamName == "country").SetValue("FR");
            DWState.SetMenuExeItem(context, "taskkey", item);

            var page = PageWithControls<DVWEB_Tasks_ExportTask>();
            Call(page, "Page_Load", null, EventArgs.Empty);
            var format = FormatControl(page);
            format.OutputFormatInfo = DWOutputFormatInfo.Parse("XLSX", null, item, DWOutputFormatParseOptions.IncludeDatabaseOutputs);
            Control<TextBox>(page, "txtTaskName").Text = name;
            Control<TextBox>(page, "txtDirDest").Text = "/" + menu + "/Reports/out";
            Control<TextBox>(page, "txtFileDest").Text = "customers.xlsx";
            Control<TextBox>(page, "txtSheet").Text = "Data";
            Control<TextBox>(page, "txtCell").Text = "A1";
            Control<DropDownList>(page, "ddlExcelWriteMode").Items.Add("ERASESHEET");
            var destination = new ServerValidateEventArgs("", false);
            Call(page, "CheckDestination", null, destination);
            Assert.True(destination.IsValid);
            // (saved, the page goes back to Tasks.aspx: a redirect, which a page outside a running request can't make)
            Call(page, "SaveTask", null, EventArgs.Empty);
        }

        /// <summary>The signed-in user's password, as the sign-in keeps it (in his session).</summary>
        static void SignInCookie(HttpContext context)
        {
            DWCookie.PWD = "pw";
        }

        [Fact]
        public void SavedExportTaskEditedThroughItsPageIsSavedUnderItsNameWithItsValuesAndTheChange()
        {
            string name = "Customers " + _id;
            InSite("Tasks/ExportTask.aspx", DVQS.RelativePathKey + "=sales.wfv", nameof(CreateExportTask), name, "Reports" + _id, _reports.Id);

            InSite("Tasks/ExportTask.aspx", DVQS.TaskNameKey + "=" + Uri.EscapeDataString(name), nameof(RenameExportFile), name, "renamed.xlsx");

            var task = (DVExportTaskItem)DVTaskManager.ReloadTaskManager(_user).TaskItems.Single();
            Assert.Equal(name, task.TaskName);
            Assert.Equal(new[] { "country=FR" }, task.Params.Select(p => p.Name + "=" + p.Value));
            Assert.Equal("[out/renamed.xlsx]Data!A1!ERASESHEET", task.FileDest);
        }

        /// <summary>
        /// The Tasks page's edit link opens the page (first load and its PreRender, which shows the saved file, sheet,
        /// cell and write mode); the user gives the file another name and saves.
        /// </summary>
        static void RenameExportFile(HttpContext context, string name, string file)
        {
            SignInCookie(context);
            var page = PageWithControls<DVWEB_Tasks_ExportTask>();
            typeof(Page).GetMethod("SetContext", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { context });
            FormatControl(page);
            Control<DropDownList>(page, "ddlExcelWriteMode").Items.Add("ERASESHEET");
            page.GetType().GetField("liInsertExcel", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(page, new ListItem());
            Call(page, "Page_Load", null, EventArgs.Empty);
            // the query offers the engine's XLSX (as its configuration would)
            DVMenuExeItem item = DWState.GetMenuExeItem(context, "taskkey" + name);
            item.Formats = new[] { "XLSX" };
            item.BaseConfigFormats["XLSX"] = "xlsx";
            Call(page, "OnPreRender", EventArgs.Empty);
            Assert.Equal("customers.xlsx", Control<TextBox>(page, "txtFileDest").Text);
            Control<TextBox>(page, "txtFileDest").Text = file;
            Call(page, "SaveTask", null, EventArgs.Empty);
        }

        /// <summary>
        /// Downloads the shared folder's file that the query names (the folder page's link) as /Menus/Download.ashx
        /// sends it, into the file named (as a browser saves it); writes the answer's Content-Disposition. The file
        /// is found and opened as DWAsyncProcess.Begin does once the web-player licence check has passed (the
        /// licence stand-in refuses it). The answer names the file it sends.
        /// </summary>
        static void Download(HttpContext context, string saveAs, string name)
        {
            DVMenu menu = null;
            DVMenuSharedFolderItem folder = null;
            DVMenuItem item = null, leafItem = null;
            DVFileItem parent = null, file = null;
            DWDisplay.GetMenuItemFromQS(DWState.DVUser, DWState.DVUser.DVMenus, context.Request.QueryString, false, DWAsyncProcessMode.Download, ref menu, ref folder, ref item, ref parent, ref file, ref leafItem);
            Assert.Equal(DWMenuItems.NodeType.File, DWMenuItems.GetNodeType(file));
            string path = folder.GetFilePath(file);
            DVAsyncResult result = DVAsyncResult.Create(context, null, DVOutputFormatInfo.FromExtension(Path.GetExtension(path)), path, null);
            var saved = File.Create(saveAs);
            context.Response.Filter = saved;
            new Menus_Download().EndProcessRequest(result);
            context.Response.Flush();
            saved.Flush();
            Assert.Contains(name, context.Response.Headers["Content-Disposition"]);
        }

        static void RunScheduleNow(HttpContext context)
        {
            new DVWEB.Tasks_RunSchedule().ProcessRequest(context);
        }

        [Fact]
        public void SqlTaskOfAScheduleRunNowRunsItsStatementOnItsDataSource()
        {
            string db = Path.Combine(_menuPath, "stamps.db");
            SqliteFile.Execute(db, "CREATE TABLE stamp(v TEXT)");
            DVTaskManager tm = DVTaskManager.ReloadTaskManager(_user);
            tm.SaveTask(SqlTask(_user.User, "Stamp " + _id, "INSERT INTO stamp VALUES ('ran')"), null);
            var schedule = new DVScheduleItem { ScheduleName = "Hourly " + _id };
            schedule.jobs.Add("Stamp " + _id);
            tm.SaveSchedule(schedule, null);

            InSite("Tasks/RunSchedule.ashx", DVQS.ScheduleNameKey + "=" + Uri.EscapeDataString(schedule.ScheduleName), nameof(RunScheduleOn), db);

            string error = DVTaskManager.ReloadTaskManager(_user).GetTaskItem("Stamp " + _id).RunError;
            Assert.True(error == null, error);
            using (var cnx = new System.Data.SQLite.SQLiteConnection("Data Source=" + db))
            {
                cnx.Open();
                using (var cmd = cnx.CreateCommand())
                {
                    cmd.CommandText = "SELECT group_concat(v) FROM stamp";
                    Assert.Equal("ran", cmd.ExecuteScalar());
                }
            }
        }

        /// <summary>
        /// Runs the schedule now with the SQL tasks' data source and the SQLite provider among the site's
        /// configuration, as the site's web.config holds them (Mono reads no web.config for the request's domain:
        /// only the machine's configuration, whose own SQLite provider does not run beside System.Data.SQLite).
        /// </summary>
        static void RunScheduleOn(HttpContext context, string db)
        {
            var factories = (System.Data.DataSet)System.Configuration.ConfigurationManager.GetSection("system.data");
            factories.Tables["DbProviderFactories"].Rows.Add("SQLite", "SQLite", "System.Data.SQLite", typeof(System.Data.SQLite.SQLiteFactory).AssemblyQualifiedName);
            System.Configuration.ConnectionStringSettingsCollection sources = System.Configuration.ConfigurationManager.ConnectionStrings;
            typeof(System.Configuration.ConfigurationElement).GetField("readOnly", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(sources, false);
            sources.Add(new System.Configuration.ConnectionStringSettings("PortalTasksTests", "Data Source=" + db, "System.Data.SQLite"));
            RunScheduleNow(context);
        }

        [Fact]
        public void TasksAreListedEditedAndDeletedThroughTheTasksPage()
        {
            InSite("Tasks/Tasks.aspx", "", nameof(ListEditDelete), _user.User, _id);
            Assert.Empty(DVTaskManager.ReloadTaskManager(_user).TaskItems);
        }

        static void ListEditDelete(HttpContext context, string owner, string id)
        {
            DWTasks.TaskManager.SaveTask(SqlTask(owner, "Weekly " + id, "SELECT 1"), null);
            Assert.Equal(new[] { "Weekly " + id }, DWTasks.GetGridTaskItems(null).Select(t => t.TaskName));

            DVSQLTaskItem edited = (DVSQLTaskItem)DWTasks.TaskManager.GetTaskItem("Weekly " + id);
            edited.TaskName = "Monthly " + id;
            edited.Sql = "SELECT 2";
            DWTasks.TaskManager.SaveTask(edited, "Weekly " + id);
            Assert.Equal("SELECT 2", ((DVSQLTaskItem)DWTasks.TaskManager.GetTaskItem("Monthly " + id)).Sql);
            Assert.Single(DWTasks.GetGridTaskItems(id));

            var page = PageWithControls<DVWEB_Tasks_Tasks>();
            Call(page, "gridTaskItems_RowCommand", null, new GridViewCommandEventArgs(null, new CommandEventArgs("DeleteTask", "Monthly " + id)));
            Assert.Empty(DWTasks.GetGridTaskItems(null));
        }

        [Fact]
        public void TheTasksPageOffersTheRunOfATaskAsItsRunRightSaysAndNotAsItsEditRight()
        {
            InSite("Tasks/Tasks.aspx", "", nameof(RunRightShown), _user.User, _id);
        }

        static void RunRightShown(HttpContext context, string owner, string id)
        {
            DWTasks.TaskManager.SaveTask(SqlTask(owner, "Nightly " + id, "SELECT 1"), null);
            // the user's task manager as the site keeps it, its task's rights Edit and Delete without Run
            DVTaskManager manager = DVTaskManager.ReloadTaskManager(DWState.DVUser);
            manager.GetTaskItem("Nightly " + id).TaskRights = (int)(DVActionType.Edit | DVActionType.Delete);
            context.Cache["dvTaskManager"] = new Dictionary<string, DVTaskManager> { { DWState.DVUser.User, manager } };
            TaskItem task = DWTasks.GetGridTaskItems(id).Single();
            Assert.True(task.CanEdit);
            Assert.False(task.CanRun);
        }

        [Fact]
        public void AUserSigningOutLeavesTheTaskManagersOfTheOtherUsers()
        {
            InSite("Logout.aspx", "", nameof(SignOutBesideAnotherUser));
        }

        static void SignOutBesideAnotherUser(HttpContext context)
        {
            DVTaskManager others = DVTaskManager.ReloadTaskManager(DWState.DVUser);
            context.Cache["dvTaskManager"] = new Dictionary<string, DVTaskManager> { { "another" + DWState.DVUser.User, others }, { DWState.DVUser.User, DVTaskManager.ReloadTaskManager(DWState.DVUser) } };
            string user = DWState.DVUser.User;
            DWState.Logout(null);
            var left = (Dictionary<string, DVTaskManager>)context.Cache["dvTaskManager"];
            Assert.Equal(new[] { "another" + user }, left.Keys);
            Assert.Same(others, left["another" + user]);
        }

        [Fact]
        public void ImportOfTasksFromAFileBringsThemBack()
        {
            DVTaskManager tm = DVTaskManager.ReloadTaskManager(_user);
            tm.SaveTask(SqlTask(_user.User, "Archive " + _id, "SELECT 1"), null);
            var schedule = new DVScheduleItem { ScheduleName = "Sunday " + _id };
            schedule.jobs.Add("Archive " + _id);
            tm.SaveSchedule(schedule, null);
            // the file: this user's part of the scheduler's document
            XDocument doc = XDocument.Load(DVTaskManager.SchedulerFilePath);
            doc.Root.Element("jobs").Elements().Where(j => (string)j.Element("owner") != _user.User).Remove();
            doc.Root.Element("tasks").Elements().Where(t => !((string)t.Element("taskname")).EndsWith(_id)).Remove();
            string file = Path.Combine(_menuPath, "tasks.xml");
            doc.Save(file);
            tm.DeleteSchedule("Sunday " + _id);
            tm.DeleteTask("Archive " + _id);
            Assert.Empty(tm.TaskItems);

            InSite("Tasks/ImportTasks.aspx", "", nameof(Import), File.ReadAllText(file));

            tm = DVTaskManager.ReloadTaskManager(_user);
            Assert.Equal("SELECT 1", ((DVSQLTaskItem)tm.GetTaskItem("Archive " + _id)).Sql);
            Assert.Equal(new[] { "Archive " + _id }, tm.GetScheduleItem("Sunday " + _id).TaskItems.Select(t => t.TaskName));
        }

        static void Import(HttpContext context, string xml)
        {
            DWTasks.TaskManager.PrepareXMLTasksToImport(xml, ref xml, "http://127.0.0.1/Display.aspx", 0, 0);
            DWTasks.TaskManager.ImportXMLTasks(xml);
        }

        [Fact]
        public void ScheduleWithAnEmptyNameIsRefusedWithThePagesMessage()
        {
            InSite("Tasks/Schedule.aspx", "", nameof(SaveScheduleWithoutName));
            Assert.Empty(DVTaskManager.ReloadTaskManager(_user).ScheduleItems);
        }

        static void SaveScheduleWithoutName(HttpContext context)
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
        }

        [Fact]
        public void TheScheduleArrowsMoveTheSelectedRunTasksTogether()
        {
            Assert.Equal("A,B,C,D|A,B,C,D|A,D,B,C", InSite("Tasks/Schedule.aspx", "", nameof(RunTasksMoved)));
        }

        /// <summary>The run-task list's up arrow with the first two tasks selected, then its down arrow with the last two, then with the middle two.</summary>
        static void RunTasksMoved(HttpContext context)
        {
            var page = PageWithControls<DVWEB_Tasks_Schedule>();
            var tasks = Control<ListBox>(page, "lbRunTasks");
            tasks.SelectionMode = ListSelectionMode.Multiple;
            Func<string, string> move = (string selected) =>
            {
                foreach (ListItem item in tasks.Items)
                    item.Selected = selected.Contains(item.Text);
                Call(page, selected == "AB" ? "UpClick" : "DownClick", null, EventArgs.Empty);
                return string.Join(",", tasks.Items.Cast<ListItem>().Select(i => i.Text));
            };
            foreach (string task in new[] { "A", "B", "C", "D" })
                tasks.Items.Add(task);
            context.Response.Write(move("AB") + "|" + move("CD") + "|" + move("BC"));
        }

        [Fact]
        public void AnExcelExportOfAPivotTableHoldsItsRowsItsTotalAndItsMergedTitle()
        {
            string file = Path.Combine(_menuPath, "pivot.xlsx");
            InSite("Menus/XptExport.aspx", "", nameof(ExportPivot), file);

            using (var document = DocumentFormat.OpenXml.Packaging.SpreadsheetDocument.Open(file, false))
            {
                var part = document.WorkbookPart.WorksheetParts.Single();
                var cells = part.Worksheet.Descendants<DocumentFormat.OpenXml.Spreadsheet.Cell>().ToDictionary(c => c.CellReference.Value);
                Assert.Equal("Customers", cells["A1"].InnerText);
                Assert.Equal(new[] { "1", "Ada", "12.5", "3", "Cyd" }, new[] { "A2", "B2", "C2", "A3", "B3" }.Select(r => cells[r].InnerText));
                Assert.Equal("SUM(C2:C3)", cells["C4"].CellFormula.Text);
                Assert.Equal(new[] { "A1:B1", "A4:B4" }, part.Worksheet.Descendants<DocumentFormat.OpenXml.Spreadsheet.MergeCell>().Select(m => m.Reference.Value));
            }
        }

        /// <summary>The pivot table of the query Customers (country FR) as the page's script posts it, with a total row.</summary>
        static void ExportPivot(HttpContext context, string file)
        {
            var export = new DWXPTExport();
            export.LoadPivotData(@"{ ""styles"": [ { ""fw"": ""bold"", ""bg"": ""#ddddddff"", ""ha"": ""center"" }, { ""co"": ""#000000ff"" } ], ""table"": [
                [ { ""v"": ""Customers"", ""s"": 0, ""cs"": 2 }, { ""v"": ""amount"", ""s"": 0 } ],
                [ { ""v"": 1, ""s"": 1 }, { ""v"": ""Ada"", ""s"": 1 }, { ""v"": 12.5, ""s"": 1 } ],
                [ { ""v"": 3, ""s"": 1 }, { ""v"": ""Cyd"", ""s"": 1 }, { ""v"": null, ""s"": 1 } ],
                [ { ""v"": ""Total"", ""s"": 0, ""cs"": 2 }, { ""v"": { ""f"": ""sum"", ""r"": { ""min"": 1, ""max"": 2 } }, ""s"": 0 } ] ] }");
            export.ExportToExcel(file);
        }

        /// <summary>
        /// (The page's PreInit refuses everyone while the scheduled-tasks licence is refused, as the licence stand-in does:
        /// the page is entered behind it; its links to the schedules and tasks stay hidden for the same reason.)
        /// </summary>
        [Fact]
        public void ThePlanningPageOffersTheImportOfTasksToAnAdministratorAndNotToAPlainUser()
        {
            Assert.Equal("False|False|True", InSite(Administrator(), "Tasks/Planify.aspx", "", nameof(PlanningLinks)));
            Assert.Equal("False|False|False", InSite("Tasks/Planify.aspx", "", nameof(PlanningLinks)));
        }

        /// <summary>The planning page through its Load and PreRender: which of its links it shows.</summary>
        static void PlanningLinks(HttpContext context)
        {
            var page = PortalSite.Page<DVWEB_Tasks_Planify>(context);
            PortalSite.Call(page, "Page_Load", page, EventArgs.Empty);
            PortalSite.Call(page, "OnPreRender", EventArgs.Empty);
            context.Response.Write(string.Join("|", new[] { "ASchedules", "ATasks", "butImport" }.Select(link => PortalSite.Control<HyperLink>(page, link).Visible)));
        }

        /// <summary>(The page's PreInit refuses everyone while the scheduled-tasks licence is refused: the page is entered behind it.)</summary>
        [Fact]
        public void TheSchedulesPageListsAndSearchesTheUsersSchedulesAndDeletesOne()
        {
            DVTaskManager tm = DVTaskManager.ReloadTaskManager(_user);
            tm.SaveTask(SqlTask(_user.User, "Stamp " + _id, "SELECT 1"), null);
            foreach (string name in new[] { "Nightly " + _id, "Weekly " + _id })
            {
                var schedule = new DVScheduleItem { ScheduleName = name };
                schedule.jobs.Add("Stamp " + _id);
                tm.SaveSchedule(schedule, null);
            }
            Assert.Equal("Nightly " + _id + "|Nightly " + _id + ",Weekly " + _id + "|Weekly " + _id, InSite("Tasks/Schedules.aspx", "", nameof(SearchAndDelete)));
            Assert.Equal(new[] { "Weekly " + _id }, DVTaskManager.ReloadTaskManager(_user).ScheduleItems.Select(s => s.ScheduleName));
        }

        /// <summary>
        /// The schedules page (its grid bound to its data source, the search box its parameter, as its markup binds them):
        /// the schedules a search finds, all of them once the search is cancelled, those left once the first one's delete
        /// command ran.
        /// </summary>
        static void SearchAndDelete(HttpContext context)
        {
            var page = PortalSite.Page<DVWEB_Tasks_Schedules>(context);
            var source = PortalSite.Control<ObjectDataSource>(page, "dsScheduleItems");
            source.TypeName = "DVWEB.DWTasks";
            source.SelectMethod = "GetGridScheduleItems";
            source.SelectParameters.Add(new ControlParameter("searchTxt", "txtSearch", "Text") { ConvertEmptyStringToNull = true });
            var grid = PortalSite.Control<GridView>(page, "gridScheduleItems");
            grid.DataSourceID = source.ID;
            PortalSite.Call(page, "Page_Load", page, EventArgs.Empty);
            Func<string> listed = () => string.Join(",", grid.Rows.Cast<GridViewRow>().Select(r => ((ScheduleItem)r.DataItem).ScheduleName));
            PortalSite.Control<TextBox>(page, "txtSearch").Text = "nightly";
            PortalSite.Call(page, "SearchSchedulesClick", null, EventArgs.Empty);
            string found = listed();
            PortalSite.Call(page, "CancelSearchSchedulesClick", null, EventArgs.Empty);
            string all = listed();
            PortalSite.Call(page, "gridScheduleItems_RowCommand", grid, new GridViewCommandEventArgs(null, new CommandEventArgs("DeleteSchedule", found)));
            context.Response.Write(found + "|" + all + "|" + listed());
        }

        /// <summary>
        /// (The page's first load sends to the start page while the scheduled-tasks licence is refused: the form is posted
        /// behind it, as its postback's load leaves it.)
        /// </summary>
        [Fact]
        public void AnSqlTaskIsSavedThroughItsPageAndASecondOneOfItsNameIsRefused()
        {
            DVUser administrator = Administrator();
            string name = "Purge " + _id;
            Assert.Matches(@"^\|/(Tasks/)?Tasks\.aspx$", InSite(administrator, "Tasks/SQLTask.aspx", "", nameof(SqlTaskSaved), name, "DELETE FROM stamp"));
            Assert.Equal(Resources.Tasks.Task_ExistTaskNameError + "|", InSite(administrator, "Tasks/SQLTask.aspx", "", nameof(SqlTaskSaved), name, "SELECT 1"));
            var task = (DVSQLTaskItem)DVTaskManager.ReloadTaskManager(administrator).GetTaskItem(name);
            Assert.Equal("DELETE FROM stamp", task.Sql);
            Assert.Equal(administrator.User, task.TaskOwner);
        }

        /// <summary>The SQL task page's form for a new task filled and posted (OK): its error, then where it goes.</summary>
        static void SqlTaskSaved(HttpContext context, string name, string sql)
        {
            var page = PortalSite.Page<DVWEB_Tasks_SQLTask>(context);
            PortalSite.Call(page, "Page_PreInit", page, EventArgs.Empty);
            PortalSite.Control<TextBox>(page, "txtTaskName").Text = name;
            PortalSite.Control<TextBox>(page, "txtDataSource").Text = "PortalTasksTests";
            PortalSite.Control<TextBox>(page, "txtSQL").Text = sql;
            Saved(context, page);
        }

        /// <summary>The form posted with its OK button (validated first), then the page's error and where it went.</summary>
        static void Saved(HttpContext context, Page page)
        {
            page.Validate();
            PortalSite.Call(page, "FinishClick", null, EventArgs.Empty);
            string error = PortalSite.Control<ZalviRo.Web.UI.Controls.HighlightLabel>(page, "labTaskError").Text;
            string location = context.Response.RedirectLocation;
            context.Response.Clear();
            context.Response.Write(error + "|" + location);
        }

        /// <summary>(The page's PreInit refuses everyone while the scheduled-tasks licence is refused: the page is entered behind it.)</summary>
        [Fact]
        public void AGenericTaskIsSavedAndShownAgainThroughItsPageAndASecondOneOfItsNameIsRefused()
        {
            DVUser administrator = Administrator();
            string name = "Archive " + _id;
            Assert.Matches(@"^\|/(Tasks/)?Tasks\.aspx$", InSite(administrator, "Tasks/GenericTask.aspx", "", nameof(GenericTaskSaved), name, "tar czf /tmp/archive.tgz /tmp/out"));
            Assert.Equal("tar czf /tmp/archive.tgz /tmp/out", InSite(administrator, "Tasks/GenericTask.aspx", DVQS.TaskNameKey + "=" + Uri.EscapeDataString(name), nameof(GenericTaskShown)));
            Assert.Equal(Resources.Tasks.Task_ExistTaskNameError + "|", InSite(administrator, "Tasks/GenericTask.aspx", "", nameof(GenericTaskSaved), name, "true"));
            Assert.Equal("tar czf /tmp/archive.tgz /tmp/out", ((DVGenericTaskItem)DVTaskManager.ReloadTaskManager(administrator).GetTaskItem(name)).Runcommand);
        }

        static void GenericTaskSaved(HttpContext context, string name, string command)
        {
            var page = PortalSite.Page<DVWEB_Tasks_GenericTask>(context);
            PortalSite.Call(page, "Page_Load", page, EventArgs.Empty);
            PortalSite.Control<TextBox>(page, "txtTaskName").Text = name;
            PortalSite.Control<TextBox>(page, "txtRunCommand").Text = command;
            Saved(context, page);
        }

        static void GenericTaskShown(HttpContext context)
        {
            var page = PortalSite.Page<DVWEB_Tasks_GenericTask>(context);
            PortalSite.Call(page, "Page_Load", page, EventArgs.Empty);
            context.Response.Write(PortalSite.Control<TextBox>(page, "txtRunCommand").Text);
        }

        [Fact]
        public void TheRunSchedulePageShowsTheScheduleOfItsShortcutAndTheErrorOfAnUnknownOrMissingName()
        {
            DVTaskManager tm = DVTaskManager.ReloadTaskManager(_user);
            tm.SaveTask(SqlTask(_user.User, "Stamp " + _id, "SELECT 1"), null);
            var schedule = new DVScheduleItem { ScheduleName = "Hourly " + _id };
            schedule.jobs.Add("Stamp " + _id);
            tm.SaveSchedule(schedule, null);

            Assert.Equal("Hourly " + _id + ":" + DWTasks.GetStatusLabel(DWTasks.SCH_STATUS_READY) + "|", InSite("Tasks/RunSchedule.aspx", DVQS.ScheduleNameKey + "=" + Uri.EscapeDataString("Hourly " + _id), nameof(ScheduleToRun)));
            Assert.Equal("|" + HttpUtility.HtmlEncode(Resources.Tasks.Error_ScheduleName_NoRunPermission), InSite("Tasks/RunSchedule.aspx", DVQS.ScheduleNameKey + "=Unknown", nameof(ScheduleToRun)));
            Assert.Equal("|" + HttpUtility.HtmlEncode(Resources.Tasks.Error_ScheduleName_Missing), InSite("Tasks/RunSchedule.aspx", "", nameof(ScheduleToRun)));
        }

        /// <summary>The run page of a schedule's shortcut: the schedule its grid shows (name and status), then its error.</summary>
        static void ScheduleToRun(HttpContext context)
        {
            var page = PortalSite.Page<DVWEB_Tasks_RunSchedule>(context);
            PortalSite.Call(page, "Page_PreInit", page, EventArgs.Empty);
            PortalSite.Call(page, "Page_Load", page, EventArgs.Empty);
            var grid = PortalSite.Control<GridView>(page, "gridScheduleItem");
            context.Response.Write(string.Join(",", grid.Rows.Cast<GridViewRow>().Select(r => (ScheduleItem)r.DataItem).Select(s => s.ScheduleName + ":" + s.Status))
                + "|" + PortalSite.Control<ZalviRo.Web.UI.Controls.HighlightLabel>(page, "labError").Text);
        }

        [Fact]
        public void TheLastUpdateOfTheTasksIsAnsweredOnceTheTasksAreRead()
        {
            string[] answers = InSite("LastSectionsUpdate.ashx", "", nameof(LastUpdates)).Split('|');
            Assert.Equal("{ \"LastUpdates\" : { \"TasksSection\" : \"0001/01/01 00:00:00\" } }", answers[0]);
            string time = answers[1].Substring("{ \"LastUpdates\" : { \"TasksSection\" : \"".Length, 19);
            Assert.InRange(DateTime.ParseExact(time, "yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture), DateTime.Now.AddMinutes(-2), DateTime.Now.AddMinutes(1));
        }

        /// <summary>/LastSectionsUpdate.ashx's answer in the site, then again once a tasks page has read the user's tasks.</summary>
        static void LastUpdates(HttpContext context)
        {
            Func<string> answer = () =>
            {
                var output = new StringWriter();
                var request = new HttpContext(new PortalSite.SiteRequest("LastSectionsUpdate.ashx", "", null, null, output));
                new LastSectionsUpdates().ProcessRequest(request);
                request.Response.Flush();
                return output.ToString();
            };
            string before = answer();
            DWTasks.TaskManager.ToString();
            context.Response.Write(before + "|" + answer());
        }
    }
}
