/*
 * Writes one entry to the Windows event log under a source named after the application, first
 * registering that source in the Application log if it does not exist.
 */
using System;
using System.Diagnostics;
using ZalviRo.dordelix.Misc;

namespace ZalviRo.dordelix.Diagnostics
{
    public static class Helpers
    {
        public static void WriteEventToWindowsLog(string appName, string strEvent, EventLogEntryType type, int id)
        {
            WriteEventToWindowsLog(appName, strEvent, type, id, false); // do not suppress exceptions
        }

        public static void WriteEventToWindowsLog(string appName, string strEvent, EventLogEntryType type, int id, bool noThrow)
        {
            try
            {
                if (!EventLog.SourceExists(appName))
                    EventLog.CreateEventSource(appName, "Application");
                using (EventLog elog = new EventLog())
                {
                    elog.Source = appName;
                    elog.WriteEntry(strEvent, type, id);
                }
            }
            catch (Exception)
            {
                // With noThrow true, any failure, including one from registering the source, is
                // swallowed and the entry is lost.
                if (!noThrow) throw;
            }
        }
    }
}
