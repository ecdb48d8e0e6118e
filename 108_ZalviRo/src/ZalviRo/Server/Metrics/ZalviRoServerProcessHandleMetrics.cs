/*
 * Collects handle, thread, user-object and GDI-object counts for the same processes the CPU
 * metrics list: first the two registry-located web workers, then each named process. It appends an
 * "_ALL" entry holding the sum of each count. It reads the CPU class's static lists but not its
 * shared sampler, so no refresh or lock is involved. ToDictionary reshapes the list into
 * per-process objects keyed by process name.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace ZalviRo.Server.Metrics
{
    public class ZalviRoServerProcessHandleMetrics : List<ProcessHandleMetrics>
    {
        public ZalviRoServerProcessHandleMetrics()
        {
            foreach (ProcessIdProviderAndDisplayName providerAndDisplayName in ZalviRoServerProcessCPUMetrics.ProcessIdAndDisplayNameProviders)
            {
                this.Add(ProcessHandleMetrics.FromProcessIdProviderAndDisplayName(providerAndDisplayName));
            }

            foreach (string processName in ZalviRoServerProcessCPUMetrics.ProcessNames)
            {
                this.Add(ProcessHandleMetrics.FromProcessName(processName));
            }

            // Each total starts from a fresh counter measure and is added to the list only after
            // summing, so it never counts itself.
            var allProcesses = new ProcessHandleMetrics("_ALL");
            allProcesses.HandlesMeasure = new Measure<Int64> { Unit = UnitType.Counter };
            allProcesses.ThreadsMeasure = new Measure<Int64> { Unit = UnitType.Counter };
            allProcesses.UserObjectsMeasure = new Measure<Int64> { Unit = UnitType.Counter };
            allProcesses.GdiObjectsMeasure = new Measure<Int64> { Unit = UnitType.Counter };
            foreach (ProcessHandleMetrics process in this)
            {
                allProcesses.HandlesMeasure.Value += process.HandlesMeasure.Value;
                allProcesses.ThreadsMeasure.Value += process.ThreadsMeasure.Value;
                allProcesses.UserObjectsMeasure.Value += process.UserObjectsMeasure.Value;
                allProcesses.GdiObjectsMeasure.Value += process.GdiObjectsMeasure.Value;
            }
            this.Add(allProcesses);
        }

        public MapKeyToExpandoObjectBase ToDictionary()
        {
            var sortedDictionary = new MapSortedKeyToExpandoObject();

            foreach (ProcessHandleMetrics process in this)
            {
                // Each view carries the four measures under shorter property names.
                dynamic processView = new ExpandoObject();
                processView.Handles = process.HandlesMeasure;
                processView.Threads = process.ThreadsMeasure;
                processView.UserObjects = process.UserObjectsMeasure;
                processView.GdiObjects = process.GdiObjectsMeasure;

                sortedDictionary.MapKeyToValue[process.ProcessName] = processView;
            }

            return sortedDictionary;
        }
    }
}
