using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using System.Threading;
using Xunit;
using ZalviRo.Google.BigQuery.Client.Upload.Files;
using ZalviRo.Google.BigQuery.Client.Upload.Schedule;
using ZalviRo.Google.BigQuery.Client.Upload.WCF;

namespace Backend.Tests
{
    [Collection("cloud endpoints")] // the BigQuery stand-in's folder is a static setting
    public class BigQueryUploadTests
    {
        [Fact]
        public void ServiceParametersClampTheScanAndUploadIntervals()
        {
            var section = new BQServiceConfiguration { FilesPath = "/tmp/bq-upload", ScanIntervalInSeconds = 5, UploadIntervalInMinutes = 0, ProjectId = "proj" };
            var p = BQServiceProviderParameters.FromAppSettings(section);
            Assert.Equal(10, p.ScanIntervalInSeconds);
            Assert.Equal(1, p.UploadIntervalInMinutes);
            Assert.Equal("proj", p.ProjectId);

            section.FilesPath = "";
            Assert.Equal(0, BQServiceProviderParameters.FromAppSettings(section).ScanIntervalInSeconds);
        }

        [Fact]
        public void UploadScheduleWaitsForTheIntervalAfterAnUpload()
        {
            var schedule = new UploadsShouldBePerformed(5);
            Assert.True(schedule.ShouldUploadNow());
            schedule.SetLastUploadDate(DateTime.Now);
            Assert.False(schedule.ShouldUploadNow());
            schedule.SetLastUploadDate(DateTime.Now.AddMinutes(-6));
            Assert.True(schedule.ShouldUploadNow());
        }

        [Fact]
        public void TableDescriptionIsSavedAndReadBack()
        {
            string file = Path.Combine(Path.GetTempPath(), "proj.ds.sales." + Guid.NewGuid().ToString("N") + CSVFileDescription.DescriptionFileExtensionMarker);
            var types = new List<SqlDbType> { SqlDbType.BigInt, SqlDbType.NVarChar, SqlDbType.DateTime };
            CSVFileDescription.FromSqlDbTypes(types).Save(file);
            Assert.Equal(types, CSVFileDescription.FromDESCFile(file).GetSqlDbTypes());
            File.Delete(file);
        }

        [Fact]
        public void CommaSeparatedFilesJoinPastAnEmptyOne()
        {
            string dir = Path.Combine(Path.GetTempPath(), "nsi-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            var files = new[] { Path.Combine(dir, "a.csv"), Path.Combine(dir, "b.csv"), Path.Combine(dir, "c.csv") };
            File.WriteAllText(files[0], "1,Ada\r\n");
            File.WriteAllText(files[1], "");
            File.WriteAllText(files[2], "2,Bob\r\n");
            var description = ZalviRo.Google.BigQuery.Client.Upload.NameAndSqlDbTypeList.FromFieldNamesAndDescription(new[] { "id", "name" }, new[] { SqlDbType.BigInt, SqlDbType.NVarChar });
            var read = new MemoryStream();
            using (var stream = ZalviRo.Google.BigQuery.Client.Upload.QUAVEVIO.QUAVEVIOCsvToBQCsvStream.CreateStream(files, description))
            {
                // read a byte at a time, so the end of a file is met by a read of its own
                var buffer = new byte[1];
                while (stream.Read(buffer, 0, 1) > 0)
                    read.WriteByte(buffer[0]);
            }
            Directory.Delete(dir, true);
            string text = System.Text.Encoding.UTF8.GetString(read.ToArray());
            Assert.Contains("1\tAda\r\n", text);
            Assert.Contains("2\tBob\r\n", text);
        }

        [Fact]
        public void CommaSeparatedFieldsWithATabOrALineBreakLoadAsTheyAre()
        {
            string root = Path.Combine(Path.GetTempPath(), "nsi-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            Google.Apis.Bigquery.v2.BigqueryService.StandInFolder = Path.Combine(root, "standin");
            string csv = Path.Combine(root, "notes.csv");
            File.WriteAllText(csv, "1,\"a\tb\"\r\n2,\"two\r\nlines\"\r\n3,\"say \"\"hi\"\"\"\r\n");
            var rows = new List<string>();
            using (var bq = ZalviRo.Google.BigQuery.BQServiceProvider.GetBQService("proj", MakeServiceAccountP12(root, "notasecret"), "uploader@proj.iam.gserviceaccount.com", "notasecret"))
            using (var upload = ZalviRo.Google.BigQuery.Client.Upload.UploadServiceProvider.GetUploadService(bq, "", 0, (IUploadsShouldBePerformed)null))
            {
                bq.CreateDataSet("sales", "proj");
                upload.AddNSICSVFiles(ZalviRo.Google.BigQuery.Client.Upload.NameAndSqlDbTypeList.FromFieldNamesAndDescription(new[] { "id", "note" }, new[] { SqlDbType.BigInt, SqlDbType.NVarChar }), new[] { csv }, "sales", "notes", "proj");
                upload.UploadNow("sales", "notes", "proj");
                using (var reader = bq.ReadTable("sales", "notes", "proj"))
                    while (reader.Read())
                        rows.Add(reader.GetValue(0) + "|" + reader.GetValue(1));
            }
            Directory.Delete(root, true);
            Assert.Equal(new[] { "1|a\tb", "2|two\r\nlines", "3|say \"hi\"" }, rows);
        }

        class NoEvents : IUploadEvents
        {
            public void OnServerEvent(UploadEventsArgs args) { }
        }

        [Fact]
        public void HostedUploadServiceAnswersBothPings()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string address = "net.tcp://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var binding = new NetTcpBinding(SecurityMode.None) { OpenTimeout = TimeSpan.FromSeconds(10), SendTimeout = TimeSpan.FromSeconds(10), ReceiveTimeout = TimeSpan.FromSeconds(10), CloseTimeout = TimeSpan.FromSeconds(10) };
            // wired as ZenreBex (068) and CallaTia (021) wire it, on a free port
            var section = new BQServiceConfiguration { ProjectId = "proj" };
            var provider = new ZenreBex.InstanceProvider(BQServiceProviderParameters.FromAppSettings(section));
            var host = new ZalviRo.WCF.Provider.ServiceHost(provider, typeof(ZenreBex.DummyUploadService), new Uri(address));
            host.Description.Behaviors.Find<System.ServiceModel.Description.ServiceAuthorizationBehavior>().ServiceAuthorizationManager = new CallaTia.UploadServiceAuthManager();
            host.AddServiceEndpoint(typeof(IUploadService), binding, string.Empty);
            host.Open();
            var factory = new DuplexChannelFactory<IUploadService>(new InstanceContext(new NoEvents()), binding, new EndpointAddress(address));
            try
            {
                IUploadService proxy = factory.CreateChannel();
                ((IContextChannel)proxy).OperationTimeout = TimeSpan.FromSeconds(10);
                foreach (var i in new[] { 1, 2 })
                {
                    PingResponse reply = proxy.Ping(new PingRequest { String = "aBcDe" });
                    Assert.Equal("abcde", reply.StringToLower);
                    Assert.Equal("ABCDE", reply.StringToUpper);
                    Assert.False(string.IsNullOrEmpty(reply.ServiceThreadUserName));
                }
            }
            finally
            {
                factory.Abort();
                host.Abort();
                provider.Dispose();
            }
        }
        class JobEvents : IUploadEvents
        {
            public readonly List<UploadEventsArgs> Received = new List<UploadEventsArgs>();
            public readonly CountdownEvent Completed = new CountdownEvent(2);
            public void OnServerEvent(UploadEventsArgs args)
            {
                lock (Received) Received.Add(args);
                if (args.SubscribedEvent == SubscribeTo.UploadJobCompleted && !Completed.IsSet) Completed.Signal();
            }
            /// <summary>The completion of the job that loads the file of that table.</summary>
            public UploadEventsArgs CompletionOf(string table)
            {
                lock (Received)
                {
                    string jobId = Received.Find(e => e.SubscribedEvent == SubscribeTo.FileUploadFinished && e.Files[0].Contains("." + table + ".")).JobId;
                    return Received.Find(e => e.SubscribedEvent == SubscribeTo.UploadJobCompleted && e.JobId == jobId);
                }
            }
        }

        /// <summary>A service account's key for the sign-in stand-in: a self-signed p12 (openssl), no real key.</summary>
        internal static string MakeServiceAccountP12(string folder, string password)
        {
            string p12 = Path.Combine(folder, "sa.p12");
            var psi = new System.Diagnostics.ProcessStartInfo("/bin/sh", "-c \"openssl req -x509 -newkey rsa:2048 -nodes -keyout k.pem -out c.pem -days 1 -subj /CN=uploader"
                + " && openssl pkcs12 -export -inkey k.pem -in c.pem -out sa.p12 -passout pass:" + password + " -certpbe PBE-SHA1-3DES -keypbe PBE-SHA1-3DES -macalg sha1\"")
            { WorkingDirectory = folder, UseShellExecute = false, RedirectStandardError = true };
            using (var p = System.Diagnostics.Process.Start(psi)) { p.StandardError.ReadToEnd(); p.WaitForExit(30000); }
            return p12;
        }

        /// <summary>The upload service hosted as ZenreBex (068) hosts it, watching its own folder, signing in with a p12 made here.</summary>
        sealed class HostedUploadService : IDisposable
        {
            public readonly string Root = Path.Combine(Path.GetTempPath(), "bq-upload-" + Guid.NewGuid().ToString("N"));
            public readonly string Watched;
            readonly ZenreBex.InstanceProvider provider;
            readonly ZalviRo.WCF.Provider.ServiceHost host;

            public HostedUploadService(string address, NetTcpBinding binding)
            {
                Watched = Path.Combine(Root, "watched");
                Directory.CreateDirectory(Watched);
                Google.Apis.Bigquery.v2.BigqueryService.StandInFolder = Path.Combine(Root, "standin");
                var section = new BQServiceConfiguration { ProjectId = "proj", FilesPath = Watched, ScanIntervalInSeconds = 10, UploadIntervalInMinutes = 1,
                    Certificate = MakeServiceAccountP12(Root, "notasecret"), ServiceAccountEmail = "uploader@proj.iam.gserviceaccount.com", Password = "notasecret" };
                // the dataset is made beforehand, as in the console; the load job makes the table
                using (var bq = ZalviRo.Google.BigQuery.BQServiceProvider.GetBQService("proj", section.Certificate, section.ServiceAccountEmail, section.Password))
                    bq.CreateDataSet("sales", "proj");
                provider = new ZenreBex.InstanceProvider(BQServiceProviderParameters.FromAppSettings(section));
                host = new ZalviRo.WCF.Provider.ServiceHost(provider, typeof(ZenreBex.DummyUploadService), new Uri(address));
                host.AddServiceEndpoint(typeof(IUploadService), binding, string.Empty);
                host.Open();
            }

            public void Dispose()
            {
                host.Abort();
                provider.Dispose();
                try { Directory.Delete(Root, true); } catch (IOException) { }
            }
        }

        [Fact]
        public void DroppedCsvIsUploadedAndTheJobStateReachesTheSubscriber()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            string address = "net.tcp://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            var binding = new NetTcpBinding(SecurityMode.None) { OpenTimeout = TimeSpan.FromSeconds(10), SendTimeout = TimeSpan.FromSeconds(10), ReceiveTimeout = TimeSpan.FromSeconds(60) };
            var events = new JobEvents();
            using (var service = new HostedUploadService(address, binding))
            {
                // a first client's session ends before any file comes (as PingCallaTia's /D): the service outlives it
                var first = new DuplexChannelFactory<IUploadService>(new InstanceContext(new NoEvents()), binding, new EndpointAddress(address));
                first.CreateChannel().PerformUploadsASAP(new PerformUploadsRequest());
                first.Close();
                var factory = new DuplexChannelFactory<IUploadService>(new InstanceContext(events), binding, new EndpointAddress(address));
                try
                {
                    IUploadService proxy = factory.CreateChannel();
                    proxy.SubscribeClient(new SubscribeClientRequest { What = SubscribeTo.All });
                    File.WriteAllText(Path.Combine(service.Watched, "proj.sales.orders.csv"), "id\tregion\tamount\n1\tnorth\t12.5\n2\tsouth\t7.25\n");
                    // a row short of the header's columns: the load job fails
                    File.WriteAllText(Path.Combine(service.Watched, "proj.sales.returns.csv"), "id\tregion\tamount\n1\tnorth\t4.5\n3\teast\n");
                    // the folder is scanned every 10 s; the client then asks for the upload at once rather than after the interval
                    for (int i = 0; i < 30 && !events.Completed.Wait(TimeSpan.FromSeconds(2)); i++)
                        proxy.PerformUploadsASAP(new PerformUploadsRequest());
                    Assert.True(events.Completed.IsSet, "not both jobs completed");

                    UploadEventsArgs done = events.CompletionOf("orders"), failed = events.CompletionOf("returns");
                    Assert.Equal(ZalviRo.Google.BigQuery.Jobs.JobState.Completed, done.JobState);
                    Assert.Null(done.JobErrorMessage);
                    Assert.Contains("Too few columns", failed.JobErrorMessage);
                    // its file was archived when its job started, as every started upload's
                    Assert.Single(Directory.GetFiles(Path.Combine(service.Watched, "Archive"), "proj.sales.returns.*.csv"));
                    GetTableResponse table = proxy.GetTable(new GetTableRequest { DatasetOrCompleteTableId = "proj:sales.orders" }); // as PingCallaTia /D asks
                    Assert.Equal(2L, table.NumRows);
                }
                finally
                {
                    factory.Abort();
                }
            }
        }

        /// <summary>
        /// 004's COM-facing client, run in an AppDomain of its own on the test assembly's configuration (its
        /// appSettings NetTcpAddress): a test of a site makes the tests' domain a hosted one, whose configuration is the site's.
        /// </summary>
        public class ComClientRun : MarshalByRefObject
        {
            /// <summary>Adds a file as a COM host does; gives the events received and the table's row count.</summary>
            public string[] AddFileAndWait(out long rows)
            {
                var received = new List<string>();
                var finished = new ManualResetEvent(false);
                var client = new ZalviRo.Google.BigQuery.Client.Upload.WCF.Interop.UploadServiceProvider().GetUploadService(null, null);
                // a COM host subscribes through the connection point (IUploadEvents); here the event itself
                var onServerEvent = new ZalviRo.Google.BigQuery.Client.Upload.WCF.Interop.ServerEventDelegate(a =>
                {
                    var e = (ZalviRo.Google.BigQuery.Client.Upload.WCF.Interop.IUploadEventArgs)a;
                    lock (received) received.Add((int)e.SubscribedEvent + " " + e.UploadState + " " + e.Table);
                    if (e.SubscribedEvent == SubscribeTo.UploadJobCompleted) finished.Set();
                });
                client.GetType().GetEvent("OnServerEvent").AddEventHandler(client, onServerEvent);
                try
                {
                    client.Ping();
                    // asked before its first upload (as PingCallaTia /D is), the table is missing: the service's fault comes back
                    try { client.GetTable("sales", "orders", "proj", null); }
                    catch (Exception e) { lock (received) received.Add("GetTable " + e.Message); }
                    var settings = client.CreateSettings("sales", "orders", "proj", null);
                    File.WriteAllText(settings.FilePath, "id\tregion\n1\tnorth\n2\tsouth\n3\teast\n");
                    settings.FieldTypes = new[] { SqlDbType.BigInt, SqlDbType.NVarChar };
                    client.AddSettings(settings, null);
                    client.PerformUploadsASAP(null);
                    finished.WaitOne(TimeSpan.FromSeconds(40));
                    rows = client.GetTable("sales", "orders", "proj", null).NumRows;
                    lock (received) return received.ToArray();
                }
                finally
                {
                    // Dispose releases a COM subscriber's object: a managed one leaves first
                    client.GetType().GetEvent("OnServerEvent").RemoveEventHandler(client, onServerEvent);
                    client.Dispose();
                }
            }
        }

        [Fact]
        public void ComClientAddsAFileAndReceivesTheUploadEvents()
        {
            string config = typeof(BigQueryUploadTests).Assembly.Location + ".config";
            string address = System.Configuration.ConfigurationManager.OpenMappedExeConfiguration(new System.Configuration.ExeConfigurationFileMap { ExeConfigFilename = config },
                System.Configuration.ConfigurationUserLevel.None).AppSettings.Settings["NetTcpAddress"].Value;
            var binding = new NetTcpBinding(SecurityMode.None) { OpenTimeout = TimeSpan.FromSeconds(10), SendTimeout = TimeSpan.FromSeconds(10), ReceiveTimeout = TimeSpan.FromSeconds(60) };
            using (new HostedUploadService(address, binding))
            {
                AppDomain domain = AppDomain.CreateDomain("ComClientRun", null, new AppDomainSetup { ApplicationBase = AppDomain.CurrentDomain.BaseDirectory, ConfigurationFile = config });
                try
                {
                    var run = (ComClientRun)domain.CreateInstanceAndUnwrap(typeof(ComClientRun).Assembly.FullName, typeof(ComClientRun).FullName);
                    long rows;
                    string[] received = run.AddFileAndWait(out rows);
                    Assert.Contains(received, e => e.StartsWith("GetTable ") && e.Contains("Not found: Table"));
                    Assert.Contains((int)SubscribeTo.FileUploadFinished + " UploadFinished orders", received);
                    Assert.Contains(received, e => e.StartsWith((int)SubscribeTo.UploadJobCompleted + " "));
                    Assert.Equal(3L, rows);
                }
                finally
                {
                    AppDomain.Unload(domain);
                }
            }
        }
        /// <summary>Held while a test changes the BigQuery driver's INI (ddibigquery.ini): its dialog's test changes it too.</summary>
        internal static readonly object DriverIni = new object();

        [Fact]
        public void SchemaNumbersTheColumnsOfARecordInTableOrderAndTypesATimestampReadAsText()
        {
            var fields = new List<Google.Apis.Bigquery.v2.Data.TableFieldSchema> { new Google.Apis.Bigquery.v2.Data.TableFieldSchema { Name = "id", Type = "INTEGER" },
                new Google.Apis.Bigquery.v2.Data.TableFieldSchema { Name = "addr", Type = "RECORD", Fields = new List<Google.Apis.Bigquery.v2.Data.TableFieldSchema> {
                    new Google.Apis.Bigquery.v2.Data.TableFieldSchema { Name = "city", Type = "STRING" }, new Google.Apis.Bigquery.v2.Data.TableFieldSchema { Name = "zip", Type = "STRING" } } },
                new Google.Apis.Bigquery.v2.Data.TableFieldSchema { Name = "at", Type = "TIMESTAMP" } };
            DataTable schema = ZalviRo.Google.BigQuery.Schema.Misc.BuildSchema(fields, new ZalviRo.Google.BigQuery.InfraStructure.IdsHelper(), true);
            var ordinals = new List<int>();
            foreach (DataRow row in schema.Rows)
                ordinals.Add(Convert.ToInt32(row[System.Data.Common.SchemaTableColumn.ColumnOrdinal]));
            Assert.Equal(new[] { 0, 1, 2, 3 }, ordinals);
            Assert.Equal(typeof(string), schema.Rows[3][System.Data.Common.SchemaTableColumn.DataType]);
        }

        [Fact]
        public void DriverListsAnUploadedTableAndQueriesItsRows()
        {
            string root = Path.Combine(Path.GetTempPath(), "bq-ddi-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(root);
            Google.Apis.Bigquery.v2.BigqueryService.StandInFolder = Path.Combine(root, "standin");
            string p12 = MakeServiceAccountP12(root, "notasecret"), csv = Path.Combine(root, "orders.csv");
            File.WriteAllText(csv, "id\tregion\tamount\n1\tnorth\t12.5\n2\tsouth\t7.25\n");
            using (var bq = ZalviRo.Google.BigQuery.BQServiceProvider.GetBQService("proj", p12, "uploader@proj.iam.gserviceaccount.com", "notasecret"))
            {
                bq.CreateDataSet("sales", "proj");
                var fields = new List<Google.Apis.Bigquery.v2.Data.TableFieldSchema> { new Google.Apis.Bigquery.v2.Data.TableFieldSchema { Name = "id", Type = "INTEGER" },
                    new Google.Apis.Bigquery.v2.Data.TableFieldSchema { Name = "region", Type = "STRING" }, new Google.Apis.Bigquery.v2.Data.TableFieldSchema { Name = "amount", Type = "FLOAT" } };
                bq.Upload(new ZalviRo.Google.BigQuery.BQUploadMediaSettings("sales", "orders", "proj") { SkipLeadingRows = 1 }, csv, fields); // the stand-in runs the load job at once
            }
            // the driver's configuration, as its dialog saves it: the service account's key and its password
            string name = "Test" + Guid.NewGuid().ToString("N");
            string ini = Path.Combine(new ZalviRo.Configuration.Common.SettingsFolders().GetRENRINOProgramDataFolder(), ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.Config.INI);
            Monitor.Enter(DriverIni);
            byte[] before = File.Exists(ini) ? File.ReadAllBytes(ini) : null;
            try
            {
                var iniFile = new ZalviRo.Data.Ddi.Common.ReadWriteConfigWithIni(ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.Config.INI);
                iniFile.WriteProfileString(name, "ProjectId", "proj");
                iniFile.WriteProfileString(name, "CertificateFilePath", p12);
                iniFile.WriteProfileString(name, "DefaultEmail", "uploader@proj.iam.gserviceaccount.com");
                iniFile.WriteProfileString(name, "ClearDefaultPass", "notasecret");
                // created by name and driven as the example host (examples/DdiHost) drives it
                DDIXLib.IDdi ddi = D7DCCXLib.D7ConnectionFromCacheServerXClass.CreateDriver(typeof(ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.DdiX).FullName);
                ddi.SetQuietMode(true);
                ddi.Connect(name, string.Empty, string.Empty);
                try
                {
                    Assert.Equal(1, ddi.FirstTable("\"proj\".\"sales\""));
                    Assert.Equal("\"proj\".\"sales\".\"orders\"", ddi.GetData(1));
                    ddi.AbortIntegration(); // ends the listing, as the engine does before a query
                    var rows = new List<string>();
                    for (bool more = ddi.FirstData("SELECT region, amount FROM proj.sales.orders WHERE id = 2"); more; more = ddi.NextData())
                        rows.Add(ddi.GetData(1) + " " + ddi.GetData(2));
                    Assert.Equal(new[] { "south 7.25" }, rows);
                    // another instance, connected on the configuration alone (null user and password), cancels this one's wait by its id
                    DDIXLib.IDdi other = D7DCCXLib.D7ConnectionFromCacheServerXClass.CreateDriver(typeof(ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.DdiX).FullName);
                    other.Connect(name, new string('\x1', 1), new string('\x1', 1));
                    Assert.False(((ZalviRo.Google.BigQuery.Jobs.IWaitCallback)ddi).CancelWait());
                    other.SetInfo((short)ZalviRo.Data.Ddi.Common.SetInfoEnum.MI_SETINFO_CANCEL_QUERY, ddi.GetInfo((short)ZalviRo.Data.Ddi.Common.GetInfoEnum.MI_GETINFO_STRING_FOR_CANCEL_QUERY, 0));
                    Assert.True(((ZalviRo.Google.BigQuery.Jobs.IWaitCallback)ddi).CancelWait());
                }
                finally
                {
                    ((DDIXLib.IDdiEx)ddi).Disconnect();
                }
            }
            finally
            {
                if (before == null) File.Delete(ini); else File.WriteAllBytes(ini, before);
                Monitor.Exit(DriverIni);
                try { Directory.Delete(root, true); } catch (IOException) { }
            }
        }
    }
}
