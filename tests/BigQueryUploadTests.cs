using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.ServiceModel;
using Xunit;
using ZalviRo.Google.BigQuery.Client.Upload.Files;
using ZalviRo.Google.BigQuery.Client.Upload.Schedule;
using ZalviRo.Google.BigQuery.Client.Upload.WCF;

namespace Backend.Tests
{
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
    }
}
