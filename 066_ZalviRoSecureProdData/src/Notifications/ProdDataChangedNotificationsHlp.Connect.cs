using System;
using ConfigChangesNotifyHlpXLib;

namespace ZalviRo.Secure.ProdData.Notifications
{
    public partial class ProdDataChangedNotificationsHlp
    {
        /// <summary>
        /// Pings the change notifier at most every delayCheckConfigChangesNotifierInSeconds (unless
        /// ignoreLastCheckTime) and connects again when the ping fails or there is no notifier yet.
        /// </summary>
        private void checkAndOrInitConfigurationChangesCallback(bool throwOnConnectOrReconnectError, bool ignoreLastCheckTime)
        {
            lock (lockObj)
            {
                if (!ignoreLastCheckTime && lastConfigChangesNotifierCheckData.HasValue && (DateTime.Now - lastConfigChangesNotifierCheckData.Value).TotalSeconds < delayCheckConfigChangesNotifierInSeconds)
                    return;

                var args = new ConfigChangesNotifierConnectionEventArgs();
                if (iConfigChangesNotifyHlp != null)
                {
                    try
                    {
                        iConfigChangesNotifyHlp.Ping();
                        lastConfigChangesNotifierCheckData = DateTime.Now;
                        return;
                    }
                    catch (Exception ex)
                    {
                        args.PingException = ex;
                        ConfigChangesNotifyHlp.ConfigChanged -= InternalOnConfigChanged;
                        iConfigChangesNotifyHlp = null;
                    }
                }

                try
                {
                    iConfigChangesNotifyHlp = new ConfigChangesNotifyHlp();
                    ConfigChangesNotifyHlp.ConfigChanged += InternalOnConfigChanged;
                    lastConfigChangesNotifierCheckData = DateTime.Now;
                }
                catch (Exception ex)
                {
                    args.ConnectException = ex;
                    lastConfigChangesNotifierCheckData = null;
                }

                if (_OnConfigChangesNotifierConnectionEventHandler != null)
                    _OnConfigChangesNotifierConnectionEventHandler(this, args);

                if (throwOnConnectOrReconnectError && args.ConnectException != null)
                    throw args.ConnectException;
            }
        }
    }
}
