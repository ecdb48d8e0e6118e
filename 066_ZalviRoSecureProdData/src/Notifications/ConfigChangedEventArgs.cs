/*
 * Carries the time and kind of a configuration change to OnConfigChanged handlers, with the time
 * defaulting to the local clock when none is given.
 */
using ConfigChangesNotifyHlpXLib;
using System;

namespace ZalviRo.Secure.ProdData.Notifications
{
    /// <summary>
    /// Event arguments for OnConfigChanged event.
    /// </summary>
    public class ConfigChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Time of the event.
        /// </summary>
	    public DateTime EventTime { get; internal set; }
        /// <summary>
        /// The constructor leaves this at its default, so creators set it afterwards in an object
        /// initializer.
        /// </summary>
        public NotifyConfigChanged_ENUM What { get; internal set; }

        public ConfigChangedEventArgs(DateTime? eventTime = null)
        {
            // A null argument stamps the event with local time, not UTC.
            if (eventTime == null)
            {
                EventTime = DateTime.Now;
            }
            else
            {
                EventTime = (DateTime)eventTime;
            }
        }
    }
}
