// Stand-in for the native event transmitter COM server (D7QLETRANSMITTERLib.QLETransmitter,
// CLSID 97D2BD11-356B-40E7-8039-CEA3C89D1455) of the product's native engine, which is not in the
// repository. It appends each event it receives to a log file: the appSetting
// "D7QLETransmitter.LogFile", else QLETransmitter.log in the folder of the setting key
// "zalviro.leo.path".
using System;
using System.Configuration;
using System.IO;
using System.Runtime.InteropServices;

namespace D7QLETRANSMITTERLib
{
    public interface IQLETransmitter
    {
        void ReportEventXML(string app, short severity, string xml);
    }

    [Guid("97D2BD11-356B-40E7-8039-CEA3C89D1455")]
    public class QLETransmitter : IQLETransmitter
    {
        private static readonly object logLock = new object();

        public static string LogFilePath
        {
            get
            {
                return ConfigurationManager.AppSettings["D7QLETransmitter.LogFile"]
                    ?? Path.Combine(new ZalviRo.Configuration.Common.Settings().GetProperty("zalviro.leo.path"), "QLETransmitter.log");
            }
        }

        /// <summary>
        /// One line per event: UTC time, application, severity and the event XML.
        /// </summary>
        public void ReportEventXML(string app, short severity, string xml)
        {
            string path = LogFilePath;
            lock (logLock)
            {
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.AppendAllText(path, DateTime.UtcNow.ToString("o") + "\t" + app + "\t" + severity + "\t" + xml + System.Environment.NewLine);
            }
        }
    }
}
