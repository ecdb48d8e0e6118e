/*
 * Builds a list of CPU usage percentages for a fixed set of server processes, two web worker
 * processes whose ids come from the registry, and a closing "_ALL" total. A shared static
 * ProcessCPUUsage sampler is rebuilt under a lock on the first construction and whenever at least
 * 15 seconds have passed since the last rebuild. Other constructions reuse it. The handle and
 * memory metric classes read this class's ProcessNames and provider list, so edits here change
 * those reports too.
 */
using ZalviRo.Configuration;
using ZalviRo.Data.Ddi;
using ZalviRo.Data.Ddi.Common;
using Microsoft.CSharp.RuntimeBinder;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using Newtonsoft.Json;
using Microsoft.Win32;

namespace ZalviRo.Server.Metrics
{
    /// <summary>
    /// Exposes important ZalviRo Server Process level CPU Utilization metrics.
    /// </summary>
    public class ZalviRoServerProcessCPUMetrics : List<ProcessCPUMetrics>
    {
        /// <summary>
        /// Makes the first construction build the sampler even before any refresh time has been
        /// recorded.
        /// </summary>
        static bool _first = true;
        static object _lockObj = new object();

        static DateTime _lastRefreshTime;
        /// <summary>
        /// Minimum age in seconds of the shared sampler before a construction rebuilds it; for
        /// example, 10 seconds after a rebuild the old sampler is reused, and at 15 or more a new
        /// one is made.
        /// </summary>
        const int MaxDelayBeforeRefreshCounterInSeconds = 15; // About 15 seconds

        internal static ProcessCPUUsage ProcessCPUUsage { get; private set; }

        public static string[] ProcessNames { get; private set; } = new string[] {
            "ddisrvsr", "ZalviRo.Driver.Service", "d7VEMService", "NRFilterEngine", "d7LEOService", "sechlpSX", "D7TaskManager",
            "d7dccSX", "XMLConfSrv", "d7vnrtEX", "ZalviRoOutputHostEX", "ZalviRoSystemOperationsService", "sqlservr", "d7vision" };

        /// <summary>
        /// Each provider looks up its process id on every call, so a recycled worker is found under
        /// its current id; a missing or unparseable registry value yields id 0.
        /// </summary>
        internal static List<ProcessIdProviderAndDisplayName> ProcessIdAndDisplayNameProviders { get; private set; } = new List<ProcessIdProviderAndDisplayName> {
            new ProcessIdProviderAndDisplayName{DisplayName="dvweb", GetProcessId=()=>Common.GetW3WPProcessId("dvweb_w3wp")},
            new ProcessIdProviderAndDisplayName{DisplayName="CnDOData", GetProcessId=()=>Common.GetW3WPProcessId("CnDOData_w3wp")}
        };

        public ZalviRoServerProcessCPUMetrics()
        {
            bool refesh = false;

            // _lastRefreshTime starts at DateTime's default, so the first elapsed span is very
            // large.
            TimeSpan doNotUpdateCounterswithinTimeSpam = DateTime.UtcNow - _lastRefreshTime;
            // Refresh CPUCounters
            if (doNotUpdateCounterswithinTimeSpam.TotalSeconds >= MaxDelayBeforeRefreshCounterInSeconds)
            {
                refesh = true;
            }

            lock (_lockObj)
            {
                if (refesh || _first)
                {  
                    Console.WriteLine("REFRESH");

                    ProcessCPUUsage = new ProcessCPUUsage(ProcessNames);

                    foreach (ProcessIdProviderAndDisplayName providerAndDisplayName in ProcessIdAndDisplayNameProviders)
                    {
                        // Registers the web worker processes with the new sampler by display name
                        // and current id.
                        ProcessCPUUsage.GetOrAdd(providerAndDisplayName.DisplayName, providerAndDisplayName.GetProcessId.Invoke(), false);
                    }

                    _first = false;
                }
            }

            foreach (ProcessIdProviderAndDisplayName providerAndDisplayName in ProcessIdAndDisplayNameProviders)
            {
                // The id is read again here rather than reused from the registration above.
                Add(ProcessCPUMetrics.FromProcessId(ProcessCPUUsage, providerAndDisplayName.GetProcessId.Invoke(), providerAndDisplayName.DisplayName, null));
            }

            foreach (string processName in ProcessNames)
            {
                if (processName == null)
                {
                    Process process = Process.GetCurrentProcess();
                    Add(ProcessCPUMetrics.FromProcessId(ProcessCPUUsage, process.Id, process.ProcessName, null));
                    continue;
                }

                Add(ProcessCPUMetrics.FromProcessName(ProcessCPUUsage, processName));
            }

            // The total is appended after the loop, so it sums every per-process entry but not
            // itself.
            var allProcesses = new ProcessCPUMetrics("_ALL");
            allProcesses.CPUUsagePercentage = new Measure<double> { Unit = UnitType.Percentage };
            foreach (ProcessCPUMetrics process in this)
            {
                allProcesses.CPUUsagePercentage.Value += process.CPUUsagePercentage.Value;
            }
            this.Add(allProcesses);

            if (refesh)
            {
                // The refresh time is stamped only after a rebuild, so the 15-second window runs
                // from the last sampler rebuild.
                _lastRefreshTime = DateTime.UtcNow;
            }
        }


        /// <summary>
        /// Creates a MapKeyToExpandoObjectBase dictionary to represent the collection
        /// </summary>
        /// <returns></returns>
        public MapKeyToExpandoObjectBase ToDictionary()
        {
            var sortedDictionary = new MapSortedKeyToExpandoObject();

            foreach (ProcessCPUMetrics process in this)
            {
                dynamic processView = new ExpandoObject();
                processView.CPUUsagePercentage = process.CPUUsagePercentage;

                sortedDictionary.MapKeyToValue[process.ProcessName] = processView;
            }

            return sortedDictionary;
        }
    }
}
