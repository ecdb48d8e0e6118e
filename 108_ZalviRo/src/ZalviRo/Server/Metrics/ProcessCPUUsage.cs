using System;
using System.Collections.Concurrent;
using System.Diagnostics;

namespace ZalviRo.Server.Metrics
{
    /// <summary>
    /// Samples the processor time of processes. A process's usage is the share of all processors it
    /// used since its previous reading (since its start for the first one), in percent.
    /// </summary>
    public class ProcessCPUUsage
    {
        class Sample
        {
            public TimeSpan ProcessorTime;
            public DateTime Time;
        }

        readonly ConcurrentDictionary<int, Sample> _samples = new ConcurrentDictionary<int, Sample>();

        /// <summary>Registers the running processes of these names (a null name is the current process).</summary>
        public ProcessCPUUsage(string[] processNames)
        {
            foreach (string name in processNames)
            {
                string processName = name;
                foreach (Process process in Common.GetProcesses(ref processName, null))
                {
                    GetOrAdd(processName, process.Id, true);
                }
            }
        }

        /// <summary>
        /// Registers the process (byName tells whether it was found by name or by id) and gives its
        /// usage since the previous reading; 0 for a pid of 0 or a process that is not running.
        /// </summary>
        public double GetOrAdd(string displayName, int pid, bool byName)
        {
            if (pid == 0)
            {
                return 0;
            }

            Process process;
            try
            {
                process = Process.GetProcessById(pid);
            }
            catch (ArgumentException)
            {
                return 0;
            }

            using (process)
            {
                var now = new Sample { ProcessorTime = process.TotalProcessorTime, Time = DateTime.Now };
                Sample previous = _samples.GetOrAdd(pid, id => new Sample { ProcessorTime = TimeSpan.Zero, Time = process.StartTime });
                _samples[pid] = now;

                double elapsed = (now.Time - previous.Time).TotalMilliseconds * System.Environment.ProcessorCount;
                if (elapsed <= 0)
                {
                    return 0;
                }

                return Math.Max(0, (now.ProcessorTime - previous.ProcessorTime).TotalMilliseconds * 100.0 / elapsed);
            }
        }
    }
}
