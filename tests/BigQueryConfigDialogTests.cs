using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using ZalviRo.dordelix.Strings;
using BigQueryDdi = ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi;

namespace Backend.Tests
{
    [Collection("Windows Forms")] // libgdiplus under Mono is not thread-safe: one window at a time
    public class BigQueryConfigDialogTests
    {
        [Fact]
        public void ConfigurationDialogFromItsComEntrySavesWhatIsTyped()
        {
            string name = "Test" + Guid.NewGuid().ToString("N");
            string key = Path.GetTempFileName();
            string ini = Path.Combine(new ZalviRo.Configuration.Common.SettingsFolders().GetRENRINOProgramDataFolder(), BigQueryDdi.Config.INI);
            lock (BigQueryUploadTests.DriverIni) // the driver's test writes this INI too
            {
                byte[] before = File.Exists(ini) ? File.ReadAllBytes(ini) : null;
                try
                {
                    new ZalviRo.Data.Ddi.Common.ReadWriteConfigWithIni(BigQueryDdi.Config.INI).WriteProfileString(name, "DisplayCertificateTabInConfig", "1");
                    var timer = new Timer { Interval = 200 };
                    timer.Tick += (s, e) =>
                    {
                        timer.Stop();
                        var form = Application.OpenForms.OfType<BigQueryDdi.UI.Config.View>().Single();
                        try
                        {
                            form.ProjectId.Text = " sales-project ";
                            form.ExtraProjectIds.Text = "other,sales-project, more";
                            form.CertificateFilePath.Text = key;
                            form.DefaultEmail.Text = "reader@sales-project.iam.gserviceaccount.com";
                            form.DefaultPass.Text = "notasecret";
                            form.OK.PerformClick();
                        }
                        finally
                        {
                            form.Close();
                        }
                    };
                    timer.Start();
                    ((IDdiConfigurationDefinitionLib.IDdiConfiguration)new BigQueryDdi.UI.DdiConfigurationX()).EditConfiguration(name, IntPtr.Zero, null);

                    var read = new BigQueryDdi.Config(name);
                    Assert.Equal("sales-project", read.ProjectId);
                    Assert.Equal(new[] { "more", "other" }, read.ExtraProjectsIds); // the project itself is dropped from the extra ones
                    Assert.Equal(key, read.CertificateFilePath);
                    Assert.Equal("reader@sales-project.iam.gserviceaccount.com", read.DefaultEmail);
                    Assert.Equal("notasecret", read.DefaultPass.ToNonSecureString());
                }
                finally
                {
                    if (before == null) File.Delete(ini); else File.WriteAllBytes(ini, before);
                    File.Delete(key);
                }
            }
        }
    }
}
