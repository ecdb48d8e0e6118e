using System;
using System.Diagnostics;

namespace ZalviRo.Server.Metrics
{
    /// <summary>Commit size (private bytes) and working set, in megabytes, of one process or of all processes of one name.</summary>
    public class ProcessMemoryMetrics
    {
        public string ProcessName { get; set; }
        public Int64 CommitSize { get { return CommitSizeMeasure == null ? 0 : CommitSizeMeasure.Value; } }
        public Int64 WorkingSet { get { return WorkingSetMeasure == null ? 0 : WorkingSetMeasure.Value; } }
        public Measure<Int64> CommitSizeMeasure { get; set; }
        public Measure<Int64> WorkingSetMeasure { get; set; }

        public ProcessMemoryMetrics(string processName)
        {
            ProcessName = processName;
            CommitSizeMeasure = new Measure<Int64> { Unit = UnitType.MegaBytes };
            WorkingSetMeasure = new Measure<Int64> { Unit = UnitType.MegaBytes };
        }

        void Add(Process process)
        {
            CommitSizeMeasure.Value += process.PrivateMemorySize64 / (1024 * 1024);
            WorkingSetMeasure.Value += process.WorkingSet64 / (1024 * 1024);
        }

        public static ProcessMemoryMetrics FromProcessIdProviderAndDisplayName(ProcessIdProviderAndDisplayName providerAndDisplayName)
        {
            var metrics = new ProcessMemoryMetrics(providerAndDisplayName.DisplayName);
            Common.WithRunningProcess(providerAndDisplayName.GetProcessId.Invoke(), metrics.Add);
            return metrics;
        }

        public static ProcessMemoryMetrics FromProcessName(string processName)
        {
            string name = processName;
            var metrics = new ProcessMemoryMetrics(processName);
            foreach (Process process in Common.GetProcesses(ref name, null))
            {
                metrics.Add(process);
            }
            return metrics;
        }
    }
}
