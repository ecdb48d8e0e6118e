/*
 * Relays configuration-change notifications to .NET subscribers through a process-wide singleton.
 * GetInstance creates the instance under a static lock and, when asked, runs the connection check.
 * InternalOnConfigChanged turns the notifier's payload into a NotifyConfigChanged_ENUM and raises
 * OnConfigChanged. A second event carries connection outcomes through
 * ConfigChangesNotifierConnectionEventArgs.
 */
using System;
using ConfigChangesNotifyHlpXLib;
using ZalviRo.Core.Win32;

namespace ZalviRo.Secure.ProdData.Notifications
{
    public class ConfigChangedEventArgs : EventArgs
    {
        public DateTime EventTime { get; internal set; }
        public NotifyConfigChanged_ENUM What { get; internal set; }

        /// <summary>
        /// Without a time, the local DateTime.Now at construction is used.
        /// </summary>
        public ConfigChangedEventArgs(DateTime? eventTime = null)
        {
            EventTime = eventTime ?? DateTime.Now;
        }
    }

    public class ConfigChangesNotifierConnectionEventArgs : EventArgs
    {
        public DateTime EventTime { get; internal set; }
        public Exception PingException { get; internal set; }
        public Exception ConnectException { get; internal set; }

        public ConfigChangesNotifierConnectionEventArgs(DateTime? eventTime = null)
        {
            EventTime = eventTime ?? DateTime.Now;
        }
    }

    public partial class ProdDataChangedNotificationsHlp
    {
        /// <summary>
        /// The interval is given in seconds.
        /// </summary>
        private const int delayCheckConfigChangesNotifierInSeconds = 10;
        private static object instanceLockObj = new object();
        private static ProdDataChangedNotificationsHlp instance = null;

        public delegate void OnConfigChangedEventHandler(object sender, ConfigChangedEventArgs e);
        public delegate void OnConfigChangesNotifierConnectionEventHandler(object sender, ConfigChangesNotifierConnectionEventArgs e);

        /// <summary>
        /// The events below add and remove handlers on these private delegate fields explicitly.
        /// </summary>
        private OnConfigChangedEventHandler _OnConfigChangedEventHandler;
        private OnConfigChangesNotifierConnectionEventHandler _OnConfigChangesNotifierConnectionEventHandler;

        public event OnConfigChangedEventHandler OnConfigChanged
        {
            add { _OnConfigChangedEventHandler += value; }
            remove { _OnConfigChangedEventHandler -= value; }
        }
        public event OnConfigChangesNotifierConnectionEventHandler OnConfigChangesNotifierConnection
        {
            add { _OnConfigChangesNotifierConnectionEventHandler += value; }
            remove { _OnConfigChangesNotifierConnectionEventHandler -= value; }
        }

        private ConfigChangesNotifyHlpXLib.IConfigChangesNotifyHlp iConfigChangesNotifyHlp;

        private Object lockObj = new Object();
        /// <summary>
        /// This is null until a time is stored.
        /// </summary>
        private DateTime? lastConfigChangesNotifierCheckData = null;

        public ProdDataChangedNotificationsHlp()
        {
        }

        /// <summary>
        /// Only the creation of the instance is under instanceLockObj. The connection check runs
        /// outside that lock, after the instance exists, and only when connect is true.
        /// </summary>
        public static ProdDataChangedNotificationsHlp GetInstance(bool connect = true, bool throwOnConnectOrReconnectError = true, bool ignoreLastCheckTime = false)
        {
            lock (instanceLockObj)
            {
                if (instance == null)
                {
                    instance = new ProdDataChangedNotificationsHlp();
                }
            }

            if (connect)
                instance.checkAndOrInitConfigurationChangesCallback(throwOnConnectOrReconnectError, ignoreLastCheckTime);

            return instance;
        }

        /// <summary>
        /// This is GetInstance with connect forced to true and the instance discarded. Note that
        /// its two bool parameters come in the opposite order to those of GetInstance.
        /// </summary>
        public static void CheckInstance(bool ignoreLastCheckTime = false, bool throwOnConnectOrReconnectError = true)
        {
            GetInstance(connect: true, throwOnConnectOrReconnectError: throwOnConnectOrReconnectError, ignoreLastCheckTime: ignoreLastCheckTime);
        }

        /// <summary>
        /// A boxed int is cast to the enum. Any other payload, including null, becomes
        /// NOTIFY_DEFAULT.
        /// </summary>
        private void InternalOnConfigChanged(Object extra)
        {
            NotifyConfigChanged_ENUM type;
            if (extra is int)
                type = (NotifyConfigChanged_ENUM)extra;
            else
                type = NotifyConfigChanged_ENUM.NOTIFY_DEFAULT;

            Kernel.OutputDebugString("ProdDataChangedNotificationsHlp::OnConfigChanged()" + Environment.NewLine);
            // call EventHandler
            try
            {
                if (_OnConfigChangedEventHandler != null)
                    _OnConfigChangedEventHandler(this, new ConfigChangedEventArgs() { What = type });
            }
            catch (Exception ex)
            {
                Kernel.OutputDebugString("*** warning *** ProdDataChangedNotificationsHlp.OnConfigChanged() failed: " + ex.Message + Environment.NewLine);
            }
        }
    }
}
