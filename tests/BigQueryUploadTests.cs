using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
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
    }
}
