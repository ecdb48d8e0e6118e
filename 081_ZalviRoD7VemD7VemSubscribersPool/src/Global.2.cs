/*
 * Holds the process-wide logger, created once in the static constructor as a FileLogger writing to
 * a d7vem subfolder of the program data folder.
 */
using System;
using ZalviRo.Core.Cpp.Loggers;
using System.IO;
using ZalviRo.ggotools;
using System.Runtime;
using ZalviRo.Configuration.Common;

namespace ZalviRo.D7Vem.D7VemSubscribersPool
{
    class Global
    {
        public static ILogFileWriter Logger { get; private set; }

        static Global()
        {
            Logger = new FakeLogFileWriter();
            DateTime now = DateTime.Now;
            string DataFolder = SettingsFolders.StaticGetRENRINOProgramDataFolder();
            string dir = System.IO.Path.Combine(DataFolder, "d7vem");
            // The date is taken once, at type initialisation, so the process keeps writing to the
            // same file after midnight.
            string file = System.IO.Path.Combine(dir, "d7vem_" + now.ToString("yyyy-MM-dd") + ".LOG");
            Logger = new FileLogger(file);
        }
    }
}
