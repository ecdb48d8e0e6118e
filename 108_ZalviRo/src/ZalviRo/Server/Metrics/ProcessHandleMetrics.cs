using System;
using System.Diagnostics;
using System.IO;

namespace ZalviRo.Server.Metrics
{
    /// <summary>
    /// Handle, thread, user-object and GDI-object counts of one process or of all processes of one
    /// name. Where /proc exists the handles are the process's open file descriptors; user and GDI
    /// objects (Windows window-system resources) stay 0 there.
    /// </summary>
    public class ProcessHandleMetrics
    {
        public string ProcessName { get; set; }
        public Int64 Handles { get { return HandlesMeasure == null ? 0 : HandlesMeasure.Value; } }
        public Int64 Threads { get { return ThreadsMeasure == null ? 0 : ThreadsMeasure.Value; } }
        public Measure<Int64> HandlesMeasure { get; set; }
        public Measure<Int64> ThreadsMeasure { get; set; }
        public Measure<Int64> UserObjectsMeasure { get; set; }
        public Measure<Int64> GdiObjectsMeasure { get; set; }

        public ProcessHandleMetrics(string processName)
        {
            ProcessName = processName;
            HandlesMeasure = new Measure<Int64> { Unit = UnitType.Counter };
            ThreadsMeasure = new Measure<Int64> { Unit = UnitType.Counter };
            UserObjectsMeasure = new Measure<Int64> { Unit = UnitType.Counter };
            GdiObjectsMeasure = new Measure<Int64> { Unit = UnitType.Counter };
        }

        void Add(Process process)
        {
            string fdFolder = "/proc/" + process.Id + "/fd";
            HandlesMeasure.Value += Directory.Exists(fdFolder) ? Directory.GetFileSystemEntries(fdFolder).Length : process.HandleCount;
            ThreadsMeasure.Value += process.Threads.Count;
        }

        public static ProcessHandleMetrics FromProcessIdProviderAndDisplayName(ProcessIdProviderAndDisplayName providerAndDisplayName)
        {
            var metrics = new ProcessHandleMetrics(providerAndDisplayName.DisplayName);
            Common.WithRunningProcess(providerAndDisplayName.GetProcessId.Invoke(), metrics.Add);
            return metrics;
        }

        public static ProcessHandleMetrics FromProcessName(string processName)
        {
            string name = processName;
            var metrics = new ProcessHandleMetrics(processName);
            foreach (Process process in Common.GetProcesses(ref name, null))
            {
                metrics.Add(process);
            }
            return metrics;
        }
    }
}
