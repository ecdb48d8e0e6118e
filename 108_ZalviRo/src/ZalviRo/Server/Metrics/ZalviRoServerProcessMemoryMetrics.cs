/*
 * Gathers commit size and working set, in megabytes, for the two registry-located web workers and
 * each process named in the CPU metrics class, then appends an "_ALL" entry with the totals. It
 * depends only on that class's static lists, not its sampler. ToDictionary turns the list into
 * views keyed by process name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;

namespace ZalviRo.Server.Metrics
{
    /// <summary>
    /// Exposes important ZalviRo Server Process level memory utilization metrics.
    /// </summary>
    public class ZalviRoServerProcessMemoryMetrics : List<ProcessMemoryMetrics>
    {
        public ZalviRoServerProcessMemoryMetrics()
        {
            foreach (ProcessIdProviderAndDisplayName providerAndDisplayName in ZalviRoServerProcessCPUMetrics.ProcessIdAndDisplayNameProviders)
            {
                this.Add(ProcessMemoryMetrics.FromProcessIdProviderAndDisplayName(providerAndDisplayName));
            }

            foreach (string processName in ZalviRoServerProcessCPUMetrics.ProcessNames)
            {
                this.Add(ProcessMemoryMetrics.FromProcessName(processName));
            }

            // The totals are appended after the loop, so "_ALL" sums only the per-process entries
            // and not itself.
            var allProcesses = new ProcessMemoryMetrics("_ALL");
            allProcesses.CommitSizeMeasure = new Measure<Int64> { Unit = UnitType.MegaBytes };
            allProcesses.WorkingSetMeasure = new Measure<Int64> { Unit = UnitType.MegaBytes };
            foreach (ProcessMemoryMetrics process in this)
            {
                allProcesses.CommitSizeMeasure.Value += process.CommitSizeMeasure.Value;
                allProcesses.WorkingSetMeasure.Value += process.WorkingSetMeasure.Value;
            }
            this.Add(allProcesses);
        }

        /// <summary>
        /// Creates a MapKeyToExpandoObjectBase dictionary to represent the collection
        /// </summary>
        /// <returns></returns>
        public MapKeyToExpandoObjectBase ToDictionary()
        {
            var sortedDictionary = new MapSortedKeyToExpandoObject();

            foreach (ProcessMemoryMetrics process in this)
            {
                dynamic processView = new ExpandoObject();
                // The view exposes the measures as CommitSize and WorkingSet, dropping the Measure
                // suffix of the property names.
                processView.CommitSize = process.CommitSizeMeasure;
                processView.WorkingSet = process.WorkingSetMeasure;

                sortedDictionary.MapKeyToValue[process.ProcessName] = processView;
            }

            return sortedDictionary;
        }
    }
}
