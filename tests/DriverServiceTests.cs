using System;
using System.IO;
using System.Linq;
using Xunit;
using ZalviRo.Configuration.Repositories;
using ZalviRo.Driver.Interop.Secure;
using System.Diagnostics;
using System.Threading;
using System.ServiceModel;
using ZalviRo.Driver.WCF;

namespace Backend.Tests
{
    /// <summary>
    /// Starts the Driver service (130) under mono-service, on a fresh SQLite database, with its own
    /// configuration file, for the calls below; stops it at the end.
    /// </summary>
    public class DriverServiceFixture : IDisposable
    {
        private readonly string _lockFile = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ZalviRoDriverService.tests.lock");

        public DriverServiceFixture()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            File.Delete(Path.Combine(folder, "CnDBAI.db"));
            new Repositories().SetCnDBAIConnectParameters(new RepositoryParameters { Server = "127.0.0.1", Database = "CnDBAI" });
            // 070's clients take their send (call) timeout from this setting: a call that gets no answer fails its test in seconds.
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(UserManagementService.ZalviRoDriverDataAccessDriverKey))
                key.SetValue("NetworkTimeoutInSeconds", "10");
            Start();
        }

        /// <summary>Starts the service and waits until it has published its port.</summary>
        internal void Start()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            File.Delete(_lockFile);   // (mono-service starts no second time over the lock file of one it did not stop)
            UserManagementService.WriteZalviRoLogPort(null);
            var start = new ProcessStartInfo("mono-service", "-l:" + _lockFile + " ZalviRoDriverService.exe") { WorkingDirectory = folder, UseShellExecute = false };
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            Process.Start(start).WaitForExit();
            for (int i = 0; i < 300 && UserManagementService.ReadZalviRoLogPort(false) == null; i++)
            {
                Thread.Sleep(200);
            }
        }

        /// <summary>Stops the service at once, as a crash or a restart does.</summary>
        internal void Kill()
        {
            var service = Process.GetProcessById(int.Parse(File.ReadAllText(_lockFile).Trim()));
            service.Kill();
            service.WaitForExit();
        }

        public void Dispose()
        {
            Kill();
            using (var key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(UserManagementService.ZalviRoDriverDataAccessDriverKey))
                key.DeleteValue("NetworkTimeoutInSeconds", false);
        }
    }

    /// <summary>The test classes that call the Driver service share one service.</summary>
    [CollectionDefinition("Driver service")]
    public class DriverServiceCollection : ICollectionFixture<DriverServiceFixture>
    {
        /// <summary>
        /// Mono's net.tcp client waits for the service's answer to its opening preamble with no timeout at all: a
        /// connection the service never answers would hang the whole run. The calls run on a thread of their own,
        /// stopped past the limit, so that only this test fails.
        /// </summary>
        public static void WithinSeconds(int seconds, Action calls)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo error = null;
            var thread = new Thread(() =>
            {
                try { calls(); }
                catch (ThreadAbortException) { Thread.ResetAbort(); }
                catch (Exception e) { error = System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e); }
            }) { IsBackground = true };
            thread.Start();
            if (!thread.Join(TimeSpan.FromSeconds(seconds)))
            {
                thread.Abort();
                throw new TimeoutException("The Driver service did not answer within " + seconds + " s.");
            }
            error?.Throw();
        }
    }

    /// <summary>
    /// 070's client -> WCF (net.tcp) -> 077's UserManagementService -> the CnDBAI database.
    /// </summary>
    [Collection("Driver service")]
    public class DriverServiceTests
    {
        private const string User = "admin";
        private readonly DriverServiceFixture _service;

        public DriverServiceTests(DriverServiceFixture service)
        {
            _service = service;
        }

        /// <summary>
        /// A client whose service restarted connects again: the call made over the lost connection may fail,
        /// the next one is answered.
        /// </summary>
        [Fact]
        public void ClientsConnectAgainAfterTheServiceRestarts()
        {
            DriverServiceCollection.WithinSeconds(90, () =>
            {
                using (var companies = new ZalviroCompaniesManagement())
                using (var users = new ZalviroUsersManagement())
                using (var rights = new ZalviroRightsManagement())
                {
                    companies.InitConnection(User, "t10");
                    users.InitConnection(User, "t10");
                    rights.InitConnection(User, "t10");
                    companies.AddNewCompany("Restart", true);
                    users.AddNewUser("Restart", "rita", "Rita", "secret", true, false, false);
                    rights.AddNewRight("Restart", "Print", "print", "[*]");

                    _service.Kill();
                    _service.Start();
                    try { users.GetUsers("Restart"); } catch (Exception) { }   // (over the lost connection)
                    try { rights.GetAllRights("Restart"); } catch (Exception) { }
                    try { companies.GetCompanies(); } catch (Exception) { }

                    Assert.Equal(new[] { "rita" }, users.GetUsers("Restart").Select(data => data.UserID));
                    Assert.Contains("Print", rights.GetAllRights("Restart").Select(data => data.RightName));
                    Assert.Contains("Restart", companies.GetCompanies().Select(data => data.CompanyName));
                }
            });
        }

        [Fact]
        public void CompanyUserGroupAndRightAreKeptAndReadBack()
        {
            DriverServiceCollection.WithinSeconds(60, KeepAndReadBackCompanyUserGroupAndRight);
        }

        private static void KeepAndReadBackCompanyUserGroupAndRight()
        {
            using (var companies = new ZalviroCompaniesManagement())
            using (var users = new ZalviroUsersManagement())
            using (var groups = new ZalviroGroupsManagement())
            using (var links = new ZalviroUsersGroupsManagement())
            using (var rights = new ZalviroRightsManagement())
            {
                companies.InitConnection(User, "t1");
                users.InitConnection(User, "t1");
                groups.InitConnection(User, "t1");
                links.InitConnection(User, "t1");
                rights.InitConnection(User, "t1");

                companies.AddNewCompany("Acme", true);
                users.AddNewUser("Acme", "jdoe", "Doe", "secret", true, false, false);
                groups.AddNewGroup("Acme", "Sales", true, false, "sales people");
                links.AddUserToGroup("Acme", "Sales", "jdoe");
                rights.AddNewRight("Acme", "Export", "export", "[*]");   // description, resource types in brackets
                rights.SetUserRight("Acme", "jdoe", "Export", "Allow", "*");

                Assert.Contains("Acme", companies.GetCompanies().Select(data => data.CompanyName));
                Assert.Equal(new[] { "jdoe" }, users.GetUsers("Acme").Select(data => data.UserID));
                Assert.Equal(new[] { "Sales" }, groups.GetGroups("Acme").Select(data => data.GroupID));
                Assert.Equal(new[] { "Sales" }, links.GetUserGroups("Acme", "jdoe"));
                Assert.Equal("Allow", rights.GetUserRight("Acme", "jdoe", "Export").Action);
            }
        }

        [Fact]
        public void OnlyTheFirstCompanyAddedIsTheDefaultOne()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                using (var companies = new ZalviroCompaniesManagement())
                {
                    companies.InitConnection(User, "t12");
                    companies.AddNewCompany("First12", true);
                    companies.AddNewCompany("Second12", true);
                }
            });
            using (var cnx = new System.Data.SQLite.SQLiteConnection("Data Source=" + Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CnDBAI.db")))
            using (var cmd = new System.Data.SQLite.SQLiteCommand("SELECT COUNT(*) FROM Companies WHERE IsDefault = 1", cnx))
            {
                cnx.Open();
                Assert.Equal(1L, (long)cmd.ExecuteScalar());
            }
        }

        /// <summary>
        /// The security database's table of groups (user domains) is exported with each column under its own name.
        /// </summary>
        [Fact]
        public void UserDomainsTableIsExportedUnderItsColumnNames()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                using (var companies = new ZalviroCompaniesManagement())
                using (var groups = new ZalviroGroupsManagement())
                using (var secure = new ZalviroSecureManagement())
                {
                    companies.InitConnection(User, "t11");
                    groups.InitConnection(User, "t11");
                    secure.InitConnection(User, "t11");
                    companies.AddNewCompany("Export", true);
                    groups.AddNewGroup("Export", "Buyers", true, false, "buying people");

                    string[] lines = secure.GetCSVTableContent(DBSecureTable.UserDomains).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                    Assert.StartsWith("CompanyID,User_Domain,Description,Supervisor,Actived,", lines[0]);
                    Assert.Contains(lines, line => line.Contains(",Buyers,buying people,"));
                }
            });
        }

        [Fact]
        public void HomePagesAndMenusAreKeptPerCompany()
        {
            DriverServiceCollection.WithinSeconds(60, KeepAndReadBackHomePagesAndMenus);
        }

        private static void KeepAndReadBackHomePagesAndMenus()
        {
            using (var companies = new ZalviroCompaniesManagement())
            using (var homePages = new ZalviroHomePagesManagement())
            using (var menus = new ZalviroMenusManagement())
            {
                companies.InitConnection(User, "t2");
                homePages.InitConnection(User, "t2");
                menus.InitConnection(User, "t2");
                companies.AddNewCompany("Pages", true);

                homePages.AddHomePage("Pages", "jdoe", "Sales", "http://127.0.0.1/sales", null, "_blank", true, null);
                homePages.AddHomePage("Pages", "jdoe", "Stock", "http://127.0.0.1/stock", null, "_blank", true, null);
                int menuID = menus.AddNewMenu("Pages", "Reports", "/menus/reports.wmu", 1);

                Assert.Equal(new[] { "Sales", "Stock" }, homePages.GetUserHomePages("Pages", "jdoe").Select(data => data.Title));
                Assert.Equal("Reports", menus.GetMenu("Pages", menuID).MenuAlias);
            }
        }
            [Fact]
        public void DDIIsKeptAndReadBack()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                using (var companies = new ZalviroCompaniesManagement())
                using (var ddis = new ZalviroDDIsManagement())
                {
                    companies.InitConnection(User, "t3");
                    ddis.InitConnection(User, "t3");
                    companies.AddNewCompany("Data", true);

                    ddis.AddNewDDI("Data", "Sales DB", true, false, 5, "reader", "pwd", true, false, false, 3, false, false, false);

                    Assert.True(ddis.DDIExists("Data", "Sales DB"));
                    ICnDDDI ddi = ddis.GetDDI("Data", "Sales DB");
                    Assert.Equal(5, ddi.NbMaxUser);
                    Assert.Equal("reader", ddi.UserID);
                }
            });
        }

        [Fact]
        public void UserPropertyValueIsKeptAndReadBack()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                using (var companies = new ZalviroCompaniesManagement())
                using (var users = new ZalviroUsersManagement())
                using (var properties = new ZalviroPropertiesManagement())
                {
                    companies.InitConnection(User, "t4");
                    users.InitConnection(User, "t4");
                    properties.InitConnection(User, "t4");
                    companies.AddNewCompany("Props", true);
                    users.AddNewUser("Props", "ann", "Ann", "secret", true, false, false);

                    int id = properties.AddNewProperty("Props", "Region", "", "sales region", 0);
                    properties.SetUserPropertyByIDValue("Props", "ann", id, "EU");

                    Assert.True(properties.PropertyByIDHasUserValue("Props", "ann", id));
                    Assert.Equal("EU", properties.GetUserPropertyByIDValue("Props", "ann", id).PropertyValue);
                }
            });
        }

        [Fact]
        public void RssFeedIsKeptAndHiddenPerUser()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                using (var companies = new ZalviroCompaniesManagement())
                using (var feeds = new ZalviroRSSFeedsManagement())
                {
                    companies.InitConnection(User, "t5");
                    feeds.InitConnection(User, "t5");
                    companies.AddNewCompany("News", true);

                    int id = feeds.AddRSSFeed("News", DateTime.Now, "Q3 figures", "the figures", "http://127.0.0.1/q3", "", "reports", "Sales");
                    feeds.HideRssNew(id, "jdoe");

                    Assert.Equal("Q3 figures", feeds.GetRSSFeeds("News").Single(data => data.RSSID == id).Title);
                    Assert.True(feeds.IsRssNewHidden(id, "jdoe"));
                    Assert.False(feeds.IsRssNewHidden(id, "ann"));
                }
            });
        }

        /// <summary>
        /// The users in no group are those of the company asked for: another company's user, and a link of
        /// another company, count for nothing.
        /// </summary>
        [Fact]
        public void UsersNotInGroupAreThoseOfTheCompany()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                using (var companies = new ZalviroCompaniesManagement())
                using (var users = new ZalviroUsersManagement())
                using (var groups = new ZalviroGroupsManagement())
                using (var links = new ZalviroUsersGroupsManagement())
                {
                    companies.InitConnection(User, "t9");
                    users.InitConnection(User, "t9");
                    groups.InitConnection(User, "t9");
                    links.InitConnection(User, "t9");
                    companies.AddNewCompany("North", true);
                    companies.AddNewCompany("South", true);
                    users.AddNewUser("North", "nora", "Nora", "secret", true, false, false);
                    users.AddNewUser("North", "ned", "Ned", "secret", true, false, false);
                    users.AddNewUser("South", "sam", "Sam", "secret", true, false, false);
                    users.AddNewUser("South", "nora", "Nora", "secret", true, false, false);
                    groups.AddNewGroup("North", "Sales", true, false, "");
                    groups.AddNewGroup("South", "Sales", true, false, "");
                    links.AddUserToGroup("North", "Sales", "ned");
                    links.AddUserToGroup("South", "Sales", "nora");

                    Assert.Equal(new[] { "nora" }, users.GetUsersNotInGroup("North").OrderBy(data => data));
                }
            });
        }

        /// <summary>
        /// Editing a directory-linked property with new user and group values keeps those values (the edit
        /// first removes the values the property had).
        /// </summary>
        [Fact]
        public void DirectoryPropertyEditKeepsItsNewValues()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                using (var companies = new ZalviroCompaniesManagement())
                using (var users = new ZalviroUsersManagement())
                using (var groups = new ZalviroGroupsManagement())
                using (var properties = new ZalviroPropertiesManagement())
                {
                    companies.InitConnection(User, "t10");
                    users.InitConnection(User, "t10");
                    groups.InitConnection(User, "t10");
                    properties.InitConnection(User, "t10");
                    companies.AddNewCompany("Offices", true);
                    users.AddNewUser("Offices", "ann", "Ann", "secret", true, false, false);
                    groups.AddNewGroup("Offices", "Staff", true, false, "");

                    int id = properties.AddNewADProperty("Offices", "Office", "", "office", 6, "physicalDeliveryOfficeName");
                    properties.SetUserPropertyByIDValue("Offices", "ann", id, "Paris");
                    properties.SetGroupPropertyByIDValue("Offices", "Staff", id, "Paris");
                    IZalviRoProperty office = properties.GetPropertyInfosByID("Offices", id);
                    properties.UpdatePropertyInfos("Offices", "Office", "", office,
                        new IZalviRoPropertyValue[] { new ZalviRoPropertyValue { ItemID = "ann", PropertyValue = "Lyon" } },
                        new IZalviRoPropertyValue[] { new ZalviRoPropertyValue { ItemID = "Staff", PropertyValue = "Nice" } });

                    Assert.Equal("Lyon", properties.GetUserPropertyByIDValue("Offices", "ann", id).PropertyValue);
                    Assert.Equal("Nice", properties.GetGroupPropertyByIDValue("Offices", "Staff", id).PropertyValue);
                }
            });
        }

        /// <summary>
        /// A client disposed and used again connects again as the user of its InitConnection.
        /// </summary>
        [Fact]
        public void ClientUsedAfterDisposeConnectsAgainAsItsUser()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                using (var companies = new ZalviroCompaniesManagement())
                using (var feeds = new ZalviroRSSFeedsManagement())
                {
                    companies.InitConnection(User, "t8");
                    feeds.InitConnection(User, "t8");
                    companies.AddNewCompany("Again", true);
                    feeds.AddRSSFeed("Again", DateTime.Now, "Q4 figures", "the figures", "http://127.0.0.1/q4", "", "reports", "Sales");

                    feeds.Dispose();
                    Assert.Equal(new[] { "Q4 figures" }, feeds.GetRSSFeeds("Again").Select(data => data.Title));
                }
            });
        }

        /// <summary>
        /// 070's file, menu-builder, log and OAuth2 clients send no dvuser header (the service takes
        /// the caller's Windows account, which Mono's net.tcp does not carry): these calls go over the
        /// same endpoints with 070's dvuser behaviour. The channel is closed when disposed: one left open
        /// keeps one of the service's sessions (Mono's service serves 10 at once) until this process ends.
        /// </summary>
        internal static ServiceChannel<T> Open<T>(string path, string dvUser = User, string cnxID = "t6", int seconds = 20, System.ServiceModel.Description.IEndpointBehavior extra = null)
        {
            var binding = new NetTcpBinding { MaxReceivedMessageSize = int.MaxValue, SendTimeout = TimeSpan.FromSeconds(seconds) };
            var address = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/{1}", UserManagementService.ReadZalviRoLogPort(), path));
            var factory = new ChannelFactory<T>(binding, address);
            // 070's behaviour (the service's program holds a class of the same name, hence by its assembly)
            var behavior = typeof(ZalviroDDIsManagement).Assembly.GetType("ZalviRo.Driver.Service.ZalviRoAuthentBehavior");
            factory.Endpoint.Behaviors.Add((System.ServiceModel.Description.IEndpointBehavior)Activator.CreateInstance(behavior, dvUser, cnxID));
            if (extra != null) factory.Endpoint.Behaviors.Add(extra);
            return new ServiceChannel<T>(factory);
        }

        internal sealed class ServiceChannel<T> : IDisposable
        {
            private ChannelFactory<T> _factory;
            public readonly T Service;

            public ServiceChannel(ChannelFactory<T> factory)
            {
                _factory = factory;
                Service = ZalviRo.Driver.Interop.Common.OpenChannel(ref _factory);   // (as 070's clients open theirs)
            }

            public void Dispose()
            {
                try { _factory.Close(); }
                catch (Exception) { _factory.Abort(); }   // (a channel whose call failed)
            }
        }

        /// <summary>
        /// The service echoes the caller's connection id in a reply header: without one, the null value has to
        /// be written with its serializer (Mono can't type a null header value), else the call is never answered.
        /// </summary>
        [Fact]
        public void CallWithoutConnectionIdIsAnswered()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                using (var companies = Open<ZalviRo.Driver.WCF.Secure.ICompanies>("Secure/Companies", User, null))
                    Assert.NotNull(companies.Service.GetCompanies());
            });
        }

        /// <summary>
        /// Two users calling without a connection id: the service names each caller in its reply's user header.
        /// </summary>
        [Fact]
        public void EachCallerWithoutConnectionIdIsIdentified()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                foreach (string user in new[] { User, "jdoe" })
                {
                    var reply = new ReplyUserHeader();
                    using (var companies = Open<ZalviRo.Driver.WCF.Secure.ICompanies>("Secure/Companies", user, null, 20, reply))
                        companies.Service.GetCompanies();
                    Assert.Equal(user, reply.User);
                }
            });
        }

        /// <summary>
        /// Two users calling with the same connection id: the service names each caller in its reply's user header.
        /// </summary>
        [Fact]
        public void EachCallerWithTheSameConnectionIdIsIdentified()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                foreach (string user in new[] { User, "jdoe" })
                {
                    var reply = new ReplyUserHeader();
                    using (var companies = Open<ZalviRo.Driver.WCF.Secure.ICompanies>("Secure/Companies", user, "t11", 20, reply))
                        companies.Service.GetCompanies();
                    Assert.Equal(user, reply.User);
                }
            });
        }

        private sealed class ReplyUserHeader : System.ServiceModel.Description.IEndpointBehavior, System.ServiceModel.Dispatcher.IClientMessageInspector
        {
            public string User;
            public void AddBindingParameters(System.ServiceModel.Description.ServiceEndpoint endpoint, System.ServiceModel.Channels.BindingParameterCollection parameters) { }
            public void ApplyClientBehavior(System.ServiceModel.Description.ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.ClientRuntime runtime) { runtime.MessageInspectors.Add(this); }
            public void ApplyDispatchBehavior(System.ServiceModel.Description.ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.EndpointDispatcher dispatcher) { }
            public void Validate(System.ServiceModel.Description.ServiceEndpoint endpoint) { }
            public object BeforeSendRequest(ref System.ServiceModel.Channels.Message request, IClientChannel channel) { return null; }
            public void AfterReceiveReply(ref System.ServiceModel.Channels.Message reply, object state) { User = reply.Headers.GetHeader<string>(reply.Headers.FindHeader("user", "zalviro.dal.service")); }
        }

        /// <summary>
        /// Without the dvuser header the service takes the caller's Windows identity, which Mono's net.tcp does
        /// not carry: the call is refused and does not run. Under Mono the refusal gets no answer (an exception
        /// in a message inspector is never turned into a fault): the client's send timeout ends the call.
        /// </summary>
        [Fact]
        public void CallWithoutUserHeaderIsRefusedAndDoesNotRun()
        {
            string company = "Refused" + Guid.NewGuid().ToString("N");
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                using (var refused = Open<ZalviRo.Driver.WCF.Secure.ICompanies>("Secure/Companies", null, company, 5))
                    Assert.ThrowsAny<Exception>(() => refused.Service.AddNewCompany(company, true));
                using (var companies = Open<ZalviRo.Driver.WCF.Secure.ICompanies>("Secure/Companies", User, "t7"))
                    Assert.DoesNotContain(company, companies.Service.GetCompanies().Select(data => data.CompanyName));
            });
        }

        [Fact]
        public void FileIsSavedAndFoundByTheService()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                string folder = Path.Combine(Path.GetTempPath(), "driver-files-" + Guid.NewGuid().ToString("N"));
                using (var channel = Open<IFileManager>("FileManagement"))
                {
                    IFileManager files = channel.Service;
                    files.CreateDirectory(folder);
                    files.SaveFileText(Path.Combine(folder, "note.txt"), "hello");

                    Assert.True(files.FileExists(Path.Combine(folder, "note.txt")));
                    Assert.Equal("hello", File.ReadAllText(Path.Combine(folder, "note.txt")));
                    files.DeleteDirectory(folder, true);
                    Assert.False(files.DirectoryExists(folder));
                }
            });
        }

        [Fact]
        public void MenuBuilderListsTheQueriesOfAProject()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                string path = Path.Combine(Path.GetTempPath(), "driver-menu-" + Guid.NewGuid().ToString("N") + ".wfv");
                File.WriteAllText(path, "<project database=\"x.db\"><query name=\"Orders\"><sql>SELECT 2</sql></query><query name=\"Customers\"><sql>SELECT 1</sql></query></project>");
                try
                {
                    using (var builder = Open<ZalviRo.Driver.WCF.MenuBuilder.IMenuBuilderManager>("MenuBuilderManagement"))
                        Assert.Equal(new[] { "Customers", "Orders" }, builder.Service.GetQueriesNames(path));
                }
                finally
                {
                    File.Delete(path);
                }
            });
        }

        [Fact]
        public void SchedulerEventIsWrittenToTheTasksLog()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                string source = "report-" + Guid.NewGuid().ToString("N");
                using (var log = Open<IZalviRoLogManager>("ZalviRoLog"))
                    log.Service.LogSchedulerInfo(source, 101);

                string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "logs", "d7tasks.log");
                Assert.Contains(File.ReadAllLines(file), line => line.Contains(" 101 " + source + " "));
            });
        }

        [Fact]
        public void OAuth2ClientOfTheDashboardIsCreatedOnce()
        {
            DriverServiceCollection.WithinSeconds(60, () =>
            {
                using (var channel = Open<ZalviRo.Driver.WCF.OAuth2.IOAuth2Module>("OAuth2Management"))
                {
                    var oauth2 = channel.Service;
                    oauth2.CreateOAuth2ClientIDForSSD();
                    oauth2.CreateOAuth2ClientIDForSSD();

                    var client = oauth2.GetClientsDescriptions().Single(data => data.Name == "ClientID for Self Service Dashboard");
                    Assert.Equal(new[] { "https://portal.example/app/oauth20.htm" }, client.AuthorizedRedirectURIs);
                }
            });
        }
    }
}
