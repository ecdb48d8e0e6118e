/*
 * Provides a process-wide logger that writes to a per-day file under the program data folder, and
 * a FileLogger that prefixes each entry with a millisecond timestamp. The static constructor first
 * sets a FakeLogFileWriter and then replaces it with a FileLogger.
 */
using System;
using System.IO;
using ZalviRo.Configuration.Common;
using ZalviRo.Core.Cpp.Loggers;
using ZalviRo.dordelix.Misc;

namespace ZalviRo.D7Vem.D7VemSubscribersPool
{
    class FileLogger : SimpleLogFileWriter, ILogFileWriter
    {
        public FileLogger(string filePath) : base(filePath)
        {
        }

        public static string GetSubscribeIDText(string subscriberId)
        {
            return "Subscriber=[" + subscriberId + "]: ";
        }

        /// <summary>
        /// Example: subscriber "A" with a null item gives "Subscriber=[A]:
        /// ExportItem=[&lt;null&gt;]: ".
        /// </summary>
        public static string GetExportItemIDText(string subscriberId, int? exportItemId)
        {
            return FileLogger.GetSubscribeIDText(subscriberId) + "ExportItem=[" + (!exportItemId.HasValue ? "<null>" : exportItemId.Value.ToString()) + "]: ";
        }

        /// <summary>
        /// A line of 77 dashes that separates entries.
        /// </summary>
        static private string _separators = new string('-', 77);

        public string GetNowForLogFile(bool addColonAndSpace = true)
        {
            DateTime now = DateTime.Now;
            string nowForLogFile = now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            if (addColonAndSpace)
                nowForLogFile += ": ";
            return nowForLogFile;
        }

        /// <summary>
        /// With separators, the dash line is written on its own line ahead of the timestamped data;
        /// the single-argument WriteLine always passes true.
        /// </summary>
        public void WriteLine(string data, bool writeSeparators)
        {
            if (writeSeparators)
                base.WriteLine(_separators + "\n" + GetNowForLogFile() + data);
            else
                base.WriteLine(GetNowForLogFile() + data);
        }

        public override void Write(string data)
        {
            base.Write(GetNowForLogFile() + data);
        }

        public override void WriteLine(string data)
        {
            WriteLine(data, true);
        }
    }

    class Global
    {
        public static ILogFileWriter Logger { get; private set; }

        static Global()
        {
            Logger = new FakeLogFileWriter();
            DateTime now = DateTime.Now;
            string dayString = now.ToString("yyyy-MM-dd");
            // The date is taken once, on first use of Global, so a process that runs past midnight
            // keeps writing to the earlier day's file.
            Logger = new FileLogger(Path.Combine(Path.Combine(SettingsFolders.StaticGetRENRINOProgramDataFolder(), "d7vem"), "d7vem_" + dayString + ".LOG"));
        }
    }
}
