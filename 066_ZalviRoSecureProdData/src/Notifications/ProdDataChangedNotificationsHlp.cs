using ZalviRo.Core.Win32;
using ConfigChangesNotifyHlpXLib;
using System;

namespace ZalviRo.Secure.ProdData.Notifications
{
    #region    Notification Singleton public class

    /// <summary>
    /// Notifications for prodData changes. You register an event handler for "OnConfigChanged",
    /// and then check the kind of change in the event arguments.
    /// </summary>
    public partial class ProdDataChangedNotificationsHlp
    {
        // iConfigChangesNotifyHlp is the interface for managing changes to shares, messaging configuration objects, schedule info etc.
        private IConfigChangesNotifyHlp iConfigChangesNotifyHlp;

        // If timestamp changes, we reconnect to the change notifier. NULL means out of sync (just reconnect no matter what)
        private DateTime? lastConfigChangesNotifierCheckData;
        /// <summary>
        /// The minimum gap, in seconds, between checks of the change notifier. GetInstance and
        /// CheckInstance skip it when ignoreLastCheckTime is true.
        /// </summary>
        private const int delayCheckConfigChangesNotifierInSeconds = 10;    // How often do we check? 

        /// <summary>
        /// A static lock that guards only the creation of the singleton.
        /// </summary>
        private static object instanceLockObj = new object();

        /// <summary>
        /// The singleton instance of the notifications helper.
        /// </summary>
        private static ProdDataChangedNotificationsHlp instance = null;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ProdDataChangedNotificationsHlp()
        {

        }

        private object lockObj = new object();

        #region    Public Events

        public delegate void OnConfigChangedEventHandler(object sender, ConfigChangedEventArgs e);
        /// <summary>
        /// Notifies changes to a specific ConfigChangedEventArgs if the user has invoked OnConfigChanged to receive the callback.
        /// Applications / clients need to handle this event.
        /// </summary>
        public event OnConfigChangedEventHandler OnConfigChanged;

        public delegate void OnConfigChangesNotifierConnectionEventHandler(object sender, ConfigChangesNotifierConnectionEventArgs e);
        /// <summary>
        /// Notifies Connection Exception.
        /// </summary>
        public event OnConfigChangesNotifierConnectionEventHandler OnConfigChangesNotifierConnection;

        #endregion    Public Events

        #region    Public Functions

        /// <summary>
        /// Lazily constructed singleton.
        /// </summary>
        /// <param name="connect">if true, connect to the change notifier before returning the singleton.</param>
        /// <param name="throwOnConnectOrReconnectError">if true, an exception will be thrown if an error occurs while connecting or reconnecting to the change notifier.</param>
        /// <param name="ignoreLastCheckTime">if true, ignore the "delayCheckConfigChangesNotifierInSeconds" and do a fresh check and/or reconnect
        /// attempt against the change notifier.</param>
        /// <returns></returns>
        public static ProdDataChangedNotificationsHlp GetInstance(bool connect = true, bool throwOnConnectOrReconnectError = true, bool ignoreLastCheckTime = false)
        {
            // this is the singleton instance we use - make sure that it is initialized.
            lock (instanceLockObj)
            {
                // Creating under the lock means concurrent first callers get one shared instance.
                // The constructor is public, so other instances can still be made directly.
                if (instance == null)
                {
                    instance = new ProdDataChangedNotificationsHlp();
                }
            }

            if (connect)
            {
                // Connects or re-checks on every call with connect set, not only when the instance
                // is created.
                instance.checkAndOrInitConfigurationChangesCallback(throwOnConnectOrReconnectError, ignoreLastCheckTime);
            }
            return instance;
        }

        /// <summary>
        /// Check the instance inside the change notifier helper.
        /// </summary>
        /// <param name="ignoreLastCheckTime">
        /// If this is set to true, the usual delay in checking the
        /// Notifier are ignored, which is not a normal operation.
        /// </param>
        /// <param name="throwOnConnectOrReconnectError">
        /// If an error occurs while connecting to the client-config change
        /// notifier, then the exception is suppressed if this value is false.
        /// </param>
        public static void CheckInstance(bool ignoreLastCheckTime = false, bool throwOnConnectOrReconnectError = true)
        {
            // The argument order differs from GetInstance: ignoreLastCheckTime comes first here.
            GetInstance(true, throwOnConnectOrReconnectError, ignoreLastCheckTime);
        }

        #endregion    Public Functions

        #region    Private Functions

        /// <summary>
        /// Inner callback.
        /// </summary>
        /// <param name="extra"></param>
        void InternalOnConfigChanged(object extra)
        {
            int x;
            NotifyConfigChanged_ENUM what;

            // The payload arrives as an object. Anything that is not an int, including null, falls
            // back to NOTIFY_DEFAULT. An int not defined in the enum is cast through unchanged.
            if (extra is int)
            {
                x = (int)extra;
                what = (NotifyConfigChanged_ENUM)x;
            }
            else
            {
                what = NotifyConfigChanged_ENUM.NOTIFY_DEFAULT;
            }

            // log a message
            Kernel.OutputDebugString("ProdDataChangedNotificationsHlp::OnConfigChanged()" + Environment.NewLine);
            // Handler exceptions are logged and swallowed, so they never reach the notifier's
            // caller. A handler that throws stops the handlers after it in the invocation list.
            try
            {
                // EventTime is the local time at which this object is built, not the time of the
                // server change.
                ConfigChangedEventArgs e = new ConfigChangedEventArgs
                {
                    What = what
                };
                // send the callback, always: but only invoke something if there is in fact an event registered on it.
                if (OnConfigChanged != null)
                    OnConfigChanged(this, e);
            }
            catch (Exception ex)
            {
                // log a message
                Kernel.OutputDebugString("*** warning *** ProdDataChangedNotificationsHlp.OnConfigChanged() failed: " + ex.Message + Environment.NewLine);
            }
        }

        #endregion    Private Functions
    }

    #endregion    Notification Singleton public class
}
