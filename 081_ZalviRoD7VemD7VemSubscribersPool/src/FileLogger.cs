/*
 * A log writer built on SimpleLogFileWriter that puts a local timestamp in front of every text it
 * writes. Each single-argument WriteLine also puts a line of 77 dashes before the entry. Static
 * helpers build subscriber and export-item prefixes for messages.
 */
using System;
using ZalviRo.Core.Cpp.Loggers;

namespace ZalviRo.D7Vem.D7VemSubscribersPool
{
    class FileLogger : SimpleLogFileWriter, ILogFileWriter
    {
        private static string _separators = new string('-', 77);

        public FileLogger(string filePath)
            : base(filePath)
        {
        }

        public static string GetSubscribeIDText(string subscriberId)
        {
            string ret = "Subscriber=[" + subscriberId + "]: ";
            return ret;
        }

        /// <summary>
        /// Example: ("A", 3) gives "Subscriber=[A]: ExportItem=[3]: ", and a null item gives
        /// "ExportItem=[&lt;null&gt;]: ".
        /// </summary>
        public static string GetExportItemIDText(string subscriberId, int? exportItemId)
        {
            string ret = GetSubscribeIDText(subscriberId);
            ret += "ExportItem=[" + 
                (exportItemId == null ? "<null>" : exportItemId.Value.ToString()) + "]: ";
            return ret;
        }

        public string GetNowForLogFile(bool addColonAndSpace=true)
        {
            DateTime now = DateTime.Now;
            // Local time with millisecond precision, sortable as text because the fields run from
            // year to millisecond.
            string ret = now.ToString("yyyy-MM-dd HH:mm:ss.fff");
            if (addColonAndSpace)
                ret += ": ";
            return ret;
        }

        public void WriteLine(string data, bool writeSeparators)
        {
            // The separator and the stamped entry are joined with "\n" and passed to the base in
            // one call.
            if (writeSeparators)
                base.WriteLine(_separators +
                        "\n" + GetNowForLogFile() + data);
            else
                base.WriteLine(GetNowForLogFile() + data);
        }

        #region ILogFileWriter Members

        public override void Write(string data)
        {
            base.Write(GetNowForLogFile() + data);
        }

        public override void WriteLine(string data)
        {
            // The interface overload always writes the separator line; use WriteLine(data, false)
            // to omit it.
            WriteLine(data, true);
        }
        #endregion
    }
}
