// Stand-in for the COM notification queue of the report engine (type library NRFILTERENGINELib),
// which is not rebuilt here: NRNQueueClientX.Add appends each message it is given, one line each,
// to the file named by the appSettings key "NRNQueueClientX.File" (default NRNQueue.txt beside the
// program).
using System;
using System.Configuration;
using System.IO;

namespace NRFILTERENGINELib
{
    public class NRNQueueClientX
    {
        private static readonly object sync = new object();

        public static string FilePath
        {
            get
            {
                string path = ConfigurationManager.AppSettings["NRNQueueClientX.File"];
                if (string.IsNullOrEmpty(path))
                    path = "NRNQueue.txt";
                return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path);
            }
        }

        public void Add(string message)
        {
            lock (sync)
                File.AppendAllText(FilePath, message.Replace("\r", "&#xD;").Replace("\n", "&#xA;") + System.Environment.NewLine);
        }
    }
}
