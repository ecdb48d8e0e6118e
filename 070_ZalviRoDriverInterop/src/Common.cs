using System;
using System.Diagnostics;
using ZalviRo.Core;
using ZalviRo.Core.Exceptions;

namespace ZalviRo.Driver.Interop
{
#if OLDER_COPY // another version of TraceCallMode; the one in Interfaces.cs (None, LogFile) is what the callers use
    /// <summary>
    /// Tracing level for tracing method calls.
    /// </summary>
   public enum TraceCallMode
    {
        /// <summary>
        /// No tracing.
        /// </summary>
        Zero = 0x0,
        /// <summary>
        /// Trace error conditions.
        /// </summary>
        Error = 0x1,
        /// <summary>
        /// Full trace.
        /// </summary>
        All = 0x3,
    }
#endif
    

    /// <summary>
    /// The static constructor reads TraceCalls once per AppDomain. A later registry change is not
    /// seen until a reload.
    /// </summary>
    internal class Common
    {
        static Common()
        {
            try
            {
                // A missing key gives null and the access throws, as does a value that is not a
                // DWORD. Both fall back to Zero.
                using (global::Microsoft.Win32.RegistryKey key = global::Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DataSet\ZalviRo Data Access Driver", false))
                {
                    TraceCallMode = (TraceCallMode)(int)key.GetValue("TraceCalls", TraceCallMode.Zero);
                }
            }
            catch (Exception)
            {
                TraceCallMode = TraceCallMode.Zero;
            }
        }

        internal static TraceCallMode TraceCallMode
        {
            get;
            set;
        }

        internal static string BuildCalleeString(string methodName, string className)
        {
            // E.g. ("Run", "Menu") gives "Menu.Run()", and a null className gives "Run()".
            string calleeString = className + ((className != null) ? "." : string.Empty) + methodName + "()";
            return calleeString;
        }

        internal static TimeSpan ReadNetworkTimeout()
        {
            TimeSpan timeSpan;
            try
            {
                var registryKey = global::Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\DataSet\ZalviRo Data Access Driver", false);
                if (registryKey != null)
                {
                    var value = registryKey.GetValue("NetworkTimeoutInSeconds", DefaultNetworkTimeoutInSeconds).ToString();
                    // Parsed with the invariant culture, so "2.5" works on every machine, while
                    // "2,5" throws and yields the 20-second default.
                    var result = double.Parse(value, System.Globalization.CultureInfo.InvariantCulture);
                    // There are 10,000,000 ticks per second, so 2.5 becomes 25,000,000 ticks.
                    timeSpan = new TimeSpan((long)(1e7 * result));
                }
                else
                {
                    timeSpan = _defaultTimeSpan;
                }
            }
            catch (Exception)
            {
                timeSpan = _defaultTimeSpan;
            }
            return timeSpan;
        }

        private const int DefaultNetworkTimeoutInSeconds = 20;
        private static readonly TimeSpan _defaultTimeSpan = new TimeSpan(0, 0, DefaultNetworkTimeoutInSeconds);
    }
}
