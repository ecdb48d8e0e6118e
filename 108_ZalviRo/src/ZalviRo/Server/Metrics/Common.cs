using ZalviRo.Configuration.Common;
using ZalviRo.Data.Ddi.Common;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.Xml;
using System.Linq;
using Microsoft.Win32;

namespace ZalviRo.Server.Metrics
{
    public static class Common
    {
        /// <summary>
        /// With no array, looks processes up by name, and a null name means the current process.
        /// With an array, the name is overwritten by the first process's name. An empty array
        /// leaves the name unchanged.
        /// </summary>
        public static Process[] GetProcesses(ref string processName, Process[] processes)
        {
            if (processes == null)
			{
                if (processName == null)
                {
                    processes = new Process[] { Process.GetCurrentProcess() };
                    Process firstProcess = processes.FirstOrDefault();
                    if (firstProcess != null)
                    {
                        processName = firstProcess.ProcessName;
                    }
                }
                else
                {
                    // Empty when no process of this name is running.
                    processes = Process.GetProcessesByName(processName).ToArray();
                }
			}
            else
            {
                Process firstProcess = processes.FirstOrDefault();
                if (firstProcess != null)
                {
                    processName = firstProcess.ProcessName;
                }
            }

            return processes;
        }

        /// <summary>
        /// Hands the process of this id to the action if it runs; a pid of 0 or a process that is
        /// not running does nothing.
        /// </summary>
        public static void WithRunningProcess(int pid, Action<Process> action)
        {
            if (pid != 0)
            {
                try
                {
                    using (Process process = Process.GetProcessById(pid))
                    {
                        action(process);
                    }
                }
                catch (ArgumentException)
                {
                    // not running
                }
            }
        }

        public static string[] GetCounterInstanceNames(string processName)
        {
            var processCategory = new PerformanceCounterCategory("Process");

            // It seems GetInstanceNames() is not reliable, so use a workaround to generate
            // global variables for instance names which might include process id (https://docs.microsoft.com/en-us/windows/desktop/perfctrs/using-performance-counters)
            string[] processCounters = null;
            if (processCounters == null)
            {
                var processCountersList = new List<string>();
                processCountersList.Add(processName);
                // Builds 50 candidates, the bare name plus "#1" to "#49". For example "sqlservr",
                // "sqlservr#1" … "sqlservr#49". A process beyond the 50th same-named instance is
                // never matched.
                for (int i = 1; i < 50; ++i)
                {
                    processCountersList.Add($"{processName}#{i}");
                }
                processCounters = processCountersList.ToArray();
            }

            return processCounters;
        }

        public static PerformanceCounterAndDisplayName GetPerformanceCounterById(int pid, string processName, string counterName, string displayName = null)
		{
            // It seems GetInstanceNames() is not reliable, so use a workaround to generate
            // global variables for instance names which might include process id (https://docs.microsoft.com/en-us/windows/desktop/perfctrs/using-performance-counters)
            string[] processCounters = GetCounterInstanceNames(processName);

            foreach (string instanceName in processCounters)
            {
                // Opened read-only, only to map the pid to its instance name. Reading a candidate
                // with no running instance throws InvalidOperationException, which the catch below
                // skips.
                using (var counterID = new PerformanceCounter("Process", "ID Process", instanceName, true))
                {
                    try
                    {
                        //Find the instanceName that we're are interested in
                        int i = (int)counterID.RawValue;
                        if (i == pid)
                        {
                            // The counter is bound to the instance name matched at this moment,
                            // not to the pid.
                            var counter = new PerformanceCounterAndDisplayName(displayName, "Process", counterName, instanceName, true);
                            return counter;
                        }
                    }
                    catch (InvalidOperationException)
                    {
                        // The Performance counter might have been disposed of in a different thread
                        continue;
                    }
                }
            }

            // Null when no candidate's "ID Process" equals the pid, including a pid of 0.
            return null;
        }

        /// <summary>
        /// Get list of Database Alias Directory Names
        /// </summary>
        /// <returns></returns>
        public static ReadWriteConfigWithIni GetAliasesIni()
        {
            // The alias file path comes from the "zalviro.data.ddi.aliases.filepath" setting.
            return new ReadWriteConfigWithIni(new Settings().GetProperty("zalviro.data.ddi.aliases.filepath"));

        }

        public static List<string> ReadSources(ReadWriteConfigWithIni ini)
        {
            string[] keys = ini.ReadSection("Sources_Alias");
            var sourceNamesList = new List<string>();
            foreach (string key in keys)
            {
                // Reading stops at the first null key, and later keys are ignored.
                if (key == null)
                {
                    break;
                }

                // Collects the alias values, not the key names.
                string sourceName = ini.GetProfileString("Sources_Alias", key, null);
                sourceNamesList.Add(sourceName);
            }

            return sourceNamesList;
        }

        /// <summary>
        /// A missing node gives 0. Text that is present but not an integer makes int.Parse throw,
        /// and nothing here catches it.
        /// </summary>
        public static Int32 GetInteger(XmlDocument doc, string xpath)
        {
            var node = doc.SelectSingleNode(xpath);
            if (node == null)
            {
                return 0;
            }
            else
            {
                return int.Parse(node.InnerText);
            }
        }

        public static double GetDouble(XmlDocument doc, string xpath)
        {
            var node = doc.SelectSingleNode(xpath);
            if (node == null)
            {
                return 0;
            }
            else
            {
                // double.Parse uses the invariant culture, so the decimal separator is a dot
                // whatever the machine settings.
                return double.Parse(node.InnerText, System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        /// <summary>The engine's connection-cache server (COM); under Mono, which has no COM, its stand-in (stubs/D7DCCXLib).</summary>
        internal static D7DCCXLib.ID7ConnectionCacheServer3 GetConnectionCacheServer()
        {
            if (Type.GetType("Mono.Runtime") != null)
                return new D7DCCXLib.D7ConnectionCacheServerXClass();
            return Activator.CreateInstance(Type.GetTypeFromCLSID(new Guid("70A418D1-EBD9-11D1-BFA9-400000000113"))) as D7DCCXLib.ID7ConnectionCacheServer3;
        }

        public static Formatting GetFormat(this string formatStr)
        {
            Formatting format;
            // The match is case-insensitive, so "json" works. A null or unknown name falls back to
            // Json.
            if (formatStr == null || !Enum.TryParse<Formatting>(formatStr, true, out format))
            {
                format = Formatting.Json;
            }

            return format;
        }

        public static string GetContentType(this Formatting format)
        {
            switch (format)
            {
                case Formatting.Json:
                    return "application/json";
                default:
                    // Every format other than Json is served as plain text.
                    return "text/plain";
            }
        }

        /// <summary>
        /// Returns a positive count or null. For example, "25" gives 25, while "0", "-3", "abc" and
        /// null give null.
        /// </summary>
        public static Int32? GetTake(this string takeStr)
        {
            Int32 take;
            bool hasCorrectly = Int32.TryParse(takeStr, out take);
            if (takeStr == null || !hasCorrectly || take <= 0)
            {
                take = 0;
            }

            return take <= 0 ? null : take;
        }

        /// <summary>
        /// Determines whether the specified key is contained
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public static bool ContainsKey(ExpandoObject obj, string key)
        {
            return ((IDictionary<String, Object>)obj).ContainsKey(key);
        }

        public static T DefaultIfNull<T>(T? primitiveType) where T : struct
        {
            return primitiveType.HasValue ? primitiveType.Value : default(T);
        }

        /// <summary>
        /// This method needs to be called after the d7vision/dataset7 site new request initiated,
        /// otherwise we would get the one that had been recycled.
        /// </summary>
        public static int GetW3WPProcessId(string valueName = "dvweb_w3wp")
		{
            // 0 means not found: a missing key or value, non-numeric text, or any exception while
            // reading.
            int pid = 0;
            using (RegistryKey registryKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DataSet\Dynamic Data Web\General"))
            {
                try
                {
                    if (registryKey != null)
                    {
                        Object value = registryKey.GetValue(valueName);
                        if (value != null)
                        {
                            if (!int.TryParse(value.ToString(), out pid))
                            {
                                pid = 0;
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
            }

            return pid;
        }
    }
}
