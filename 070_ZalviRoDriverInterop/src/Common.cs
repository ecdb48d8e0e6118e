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

        /// <summary>
        /// Creates the factory's channel and opens it at once. Under Mono, a channel connects when it is created
        /// and the service's listener waits for its opening before it takes the next connection; and the listener
        /// drops a connection that reaches it while it closes another one (the opening is then never answered,
        /// and Mono's client waits for that answer with no timeout). An opening not answered within 3 seconds is
        /// given up and made again on a new connection, until the binding's send (network) timeout has passed.
        /// (Aborting the channel disposes its factory under Mono: the next try has a factory of the same endpoint.)
        /// </summary>
        internal static T OpenChannel<T>(ref System.ServiceModel.ChannelFactory<T> factory)
        {
            TimeSpan timeout = factory.Endpoint.Binding.SendTimeout;
            Stopwatch elapsed = Stopwatch.StartNew();
            while (true)
            {
                T proxy = factory.CreateChannel();
                var channel = (System.ServiceModel.IClientChannel)proxy;
                IAsyncResult open = channel.BeginOpen(null, null);
                if (open.AsyncWaitHandle.WaitOne(OpenAttempt))
                {
                    channel.EndOpen(open);
                    return proxy;
                }
                channel.Abort();
                factory = new System.ServiceModel.ChannelFactory<T>(factory.Endpoint);
                if (elapsed.Elapsed >= timeout)
                    throw new TimeoutException("The ZalviRo Driver service did not answer the opening of the connection within " + timeout + ".");
            }
        }

        private static readonly TimeSpan OpenAttempt = TimeSpan.FromSeconds(3);
    }
}
