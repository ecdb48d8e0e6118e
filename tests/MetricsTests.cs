using System.Diagnostics;
using System.Linq;
using Microsoft.Win32;
using Xunit;
using ZalviRo.Server.Metrics;

namespace Backend.Tests
{
    public class MetricsTests
    {
        [Fact]
        public void TheSiteProcessReportsItsCpuAndMemory()
        {
            // the site stores its worker's pid under dvweb_w3wp; this process stands for the site
            using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\DataSet\Dynamic Data Web\General"))
            {
                object previous = key.GetValue("dvweb_w3wp");
                key.SetValue("dvweb_w3wp", Process.GetCurrentProcess().Id);
                try
                {
                    new ZalviRoServerProcessCPUMetrics(); // the first reading starts the sampling
                    var busy = Stopwatch.StartNew();
                    while (busy.ElapsedMilliseconds < 300) { }
                    var cpu = new ZalviRoServerProcessCPUMetrics();
                    var memory = new ZalviRoServerProcessMemoryMetrics();

                    Assert.True(cpu.Single(m => m.ProcessName == "dvweb").CPUUsagePercentage.Value > 0);
                    ProcessMemoryMetrics site = memory.Single(m => m.ProcessName == "dvweb");
                    Assert.True(site.WorkingSetMeasure.Value > 0 && site.CommitSizeMeasure.Value > 0);
                    Assert.True(memory.Last().WorkingSetMeasure.Value >= site.WorkingSetMeasure.Value);

                    string json = memory.ToDictionary().Format(Formatting.Json);
                    Assert.Contains("\"Key\":\"dvweb\",\"Value\":{\"CommitSize\":{\"Value\":" + site.CommitSizeMeasure.Value, json);
                }
                finally
                {
                    if (previous == null) key.DeleteValue("dvweb_w3wp", false); else key.SetValue("dvweb_w3wp", previous);
                }
            }
        }

        [Fact]
        public void TheDdiHandlersReportTheConnectionCacheWithItsTotalRow()
        {
            // what /Metrics/Ddi.ashx and DdiConnect.ashx format (the engine's connection cache: its stand-in under Mono)
            string ddi = new ConnectionCacheMetrics(Formatting.Json).ToDictionary().Format(Formatting.Json);
            string connect = new ConnectionCacheDdiMetrics(Formatting.Json, "Connect").ToDictionary().Format(Formatting.Json);
            Assert.Contains("\"Key\":\"_ALL\"", ddi);
            Assert.Contains("\"Key\":\"_ALL\"", connect);
        }
    }
}
