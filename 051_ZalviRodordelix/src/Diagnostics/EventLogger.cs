/*
 * Throttles writes to the Windows Application event log per event id. An event is dropped if it
 * comes too soon after the last accepted event with the same id, or if that id has already reached
 * its per-minute limit. Per-id state lives in five dictionaries, which get defaults on first use
 * and are exposed so callers can set a limit or delay for a single id. The checks and counter
 * updates run under a lock on the instance, while the log write through
 * Helpers.WriteEventToWindowsLog happens after the lock is released.
 */
using System;
using System.Collections.Generic;

namespace ZalviRo.dordelix.Diagnostics
{
    public class EventLogger
    {
        string appName;
        /// <summary>
        /// Both defaults are copied into an id's dictionary entry the first time that id is seen,
        /// so changing them later affects only ids not yet used.
        /// </summary>
        public int DefaultMaxEventsByIdAndMinute { get; set; }
        public int DefaultDelayBetween2EventsByIdInTicks { get; set; }


        /// <summary>
        /// Holds the start of the current one-minute window for each id, not the time of its last
        /// event.
        /// </summary>
        Dictionary<int, DateTime> mapEventId2LastMinuteOfEvent = new Dictionary<int, DateTime>();
        public Dictionary<int, DateTime> MapEventId2LastMinuteOfEvent { get { return mapEventId2LastMinuteOfEvent; } }

        Dictionary<int, int> mapEventId2MaxEventsByMinute = new Dictionary<int, int>();
        public Dictionary<int, int> MapEventId2MaxEventsByMinute { get { return mapEventId2MaxEventsByMinute; } }

        Dictionary<int, int> mapEventId2EventsByMinute = new Dictionary<int, int>();
        public Dictionary<int, int> MapEventId2EventsByMinute { get { return mapEventId2EventsByMinute; } }
        /// <summary>
        /// Holds the Environment.TickCount of the last accepted event for each id, used by the
        /// delay check.
        /// </summary>
        Dictionary<int, int> mapEventId2LastTickOfEvent = new Dictionary<int, int>();
        public Dictionary<int, int> MapEventId2LastTickOfEvent { get { return mapEventId2LastTickOfEvent; } }

        Dictionary<int, int> mapEventId2DelayInTicks = new Dictionary<int, int>();
        public Dictionary<int, int> MapEventId2DelayInTicks { get { return mapEventId2DelayInTicks; } }


        public EventLogger(string appName)
        {
            DefaultMaxEventsByIdAndMinute = 100;
            DefaultDelayBetween2EventsByIdInTicks = 0; // no delay by default
            this.appName = appName;
        }

        public void WriteEvent(int id, string strEvent, System.Diagnostics.EventLogEntryType type)
        {
            WriteEvent(id, strEvent, type, false); // do not suppress exceptions
        }

        public void WriteEvent(int id, string strEvent, System.Diagnostics.EventLogEntryType type, bool noThrow)
        {
            lock (this)
            {
                int lastTickOfEvent = getLastTickOfEvent(id);
                int now = System.Environment.TickCount;
                // A first-seen id has lastTick Int32.MaxValue, which fails the first test, so its
                // first event is never delayed. Example: with delay 500, last tick 1000 and now
                // 1200, 1500 > 1200, so the event is dropped. If TickCount has wrapped so that the
                // stored tick is above now, no delay is applied.
                if (lastTickOfEvent < now && lastTickOfEvent + getDelayBetween2Events(id) > now)
                    return; // not time yet for this event, patience

                // Must run before the count is read, since it resets the count to 0 once the
                // window is more than a minute old.
                checkLastDateTimeOfEvent(id);
                int eventsByminute = getEventsByMinute(id);
                // With the default limit of 100, the 101st event for an id within one window is
                // dropped; dropped events change none of the stored state.
                if (eventsByminute >= getMaxEventsByMinute(id))
                    return; // we've already exceeded our allowed max threshold of this type of event

                // State is updated only for accepted events, so the delay is measured from the
                // last event actually written.
                mapEventId2LastTickOfEvent[id] = now;
                mapEventId2EventsByMinute[id] = eventsByminute + 1;
            }

            // With noThrow false, a failure here reaches the caller even though the counters
            // already include this event.
            Helpers.WriteEventToWindowsLog(appName, strEvent, type, id, noThrow);
        }

        private int getDelayBetween2Events(int id)
        {
            int delay;
            if (!mapEventId2DelayInTicks.TryGetValue(id, out delay))
            {
                delay = DefaultDelayBetween2EventsByIdInTicks;
                mapEventId2DelayInTicks[id] = delay;
            }
            return delay;
        }

        private int getLastTickOfEvent(int id)
        {
            int lastTick;
            if (!mapEventId2LastTickOfEvent.TryGetValue(id, out lastTick))
            {
                lastTick = Int32.MaxValue;
                mapEventId2LastTickOfEvent[id] = lastTick;
            }
            return lastTick;
        }

        private void checkLastDateTimeOfEvent(int id)
        {
            DateTime timeNow = DateTime.Now;
            DateTime lastDateTimeOfEvent = getLastDateTimeOfEvent(id);
            // Example: a window that started at 10:00:00 is reset by the first event after
            // 10:01:00, and the new window starts at that event's time.
            if (lastDateTimeOfEvent.AddMinutes(1) < timeNow)
            {
                mapEventId2LastMinuteOfEvent[id] = timeNow;
                mapEventId2EventsByMinute[id] = 0;
            }
        }

        private DateTime getLastDateTimeOfEvent(int id)
        {
            DateTime ttime;
            if (!mapEventId2LastMinuteOfEvent.TryGetValue(id, out ttime))
            {
                // A new id starts its window now, so checkLastDateTimeOfEvent does not reset it on
                // the same call.
                ttime = DateTime.Now;
                mapEventId2LastMinuteOfEvent[id] = ttime;
            }
            return ttime;
        }


        private int getMaxEventsByMinute(int id)
        {
            int value;
            if (!mapEventId2MaxEventsByMinute.TryGetValue(id, out value))
            {
                value = DefaultMaxEventsByIdAndMinute;
                mapEventId2MaxEventsByMinute[id] = value;
            }
            return value;
        }

        private int getEventsByMinute(int id)
        {
            int value;
            if (!mapEventId2EventsByMinute.TryGetValue(id, out value))
            {
                value = 0;
                mapEventId2EventsByMinute[id] = value;
            }
            return value;
        }
    }
}
