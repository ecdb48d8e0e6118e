using System;

namespace ZalviRo.Secure.ProdData.Notifications
{
    /// <summary>
    /// Event arguments for OnConfigChangesNotifierConnection event.
    /// </summary>
    public class ConfigChangesNotifierConnectionEventArgs : EventArgs
    {
        /// <summary>
        /// Time of the event.
        /// </summary>
	    public DateTime EventTime { get; internal set; }
        /// <summary>
        /// The connection exception (if any).
        /// </summary>
        public Exception PingException { get; internal set; }
        /// <summary>
        /// The connection exception (if any).
        /// </summary>
        public Exception ConnectException { get; internal set; }

        /// <summary>
        /// Either exception may be null when the matching step did not fail.
        /// </summary>
        public ConfigChangesNotifierConnectionEventArgs(DateTime? eventTime = null)
        {            
            if (eventTime == null)
            {
                // Without an explicit time, the local time at construction is used, not UTC.
                EventTime = DateTime.Now;
            }
            else
            {
                EventTime = (DateTime)eventTime; 
            }

        }
    }
}
