using System;
using System.Diagnostics;

namespace ZalviRo.Server.Metrics
{
    /// <summary>Processor usage of one process, or of all running processes of one name.</summary>
    public class ProcessCPUMetrics
    {
        public string ProcessName { get; set; }

        public double CPUUsage
        {
            get { return CPUUsagePercentage == null ? 0 : Math.Round(CPUUsagePercentage.Value, 3); }
        }

        public Measure<double> CPUUsagePercentage { get; set; }

        public ProcessCPUMetrics(string processName)
        {
            ProcessName = processName;
        }

        public static ProcessCPUMetrics FromProcessId(ProcessCPUUsage usage, int pid, string displayName, Process[] processes)
        {
            var metrics = new ProcessCPUMetrics(displayName);
            metrics.CPUUsagePercentage = new Measure<double> { Unit = UnitType.Percentage, Value = usage.GetOrAdd(displayName, pid, false) };
            return metrics;
        }

        public static ProcessCPUMetrics FromProcessName(ProcessCPUUsage usage, string processName)
        {
            string name = processName;
            var metrics = new ProcessCPUMetrics(processName);
            metrics.CPUUsagePercentage = new Measure<double> { Unit = UnitType.Percentage };
            foreach (Process process in Common.GetProcesses(ref name, null))
            {
                metrics.CPUUsagePercentage.Value += usage.GetOrAdd(name, process.Id, true);
            }
            return metrics;
        }
    }
}
