/*
 * Writes an Entering line when an object is created and an Exiting line when it is disposed, so
 * wrapping a call in using brackets that call in the trace. Each line goes to the debugger output.
 * When TraceCallMode has the LogFile flag, it also goes to a dated log file through a
 * SimpleLogFileWriter made for each object. The static constructor works out the log file path
 * once per process and falls back to a fixed folder when reading the settings folder or creating
 * the subfolder fails.
 */
using System;
using System.Linq;
using System.IO;

using ZalviRo.Core.IO;
using ZalviRo.Core.Win32;
using ZalviRo.Core.Diagnostics;
using ZalviRo.Configuration.Common;

namespace ZalviRo.Driver.Interop
{
	/// <summary>
	/// Log the In and Out of methods
	/// </summary>
	class TraceCurrentMethod : ZalviRoDriverInteropDisposableBase
	{
		private string _method;

        private SimpleLogFileWriter _logWriter;

		private bool _disposed;

        /// <summary>
        /// CreateSimpleLogWriter fills the {0} with the local date as yyyy-MM-dd, so each day
        /// writes to its own file.
        /// </summary>
        private const string LogFileName = "ZalviRo.Driver.Service_{0}.log";

        /// <summary>
        /// Still holds the {0} placeholder, so it is a format string and not a ready file name.
        /// </summary>
        private static readonly string _logFilePath;

        private static readonly string _currentProcessName;


        static TraceCurrentMethod()
        {

            _currentProcessName = Path.GetFileNameWithoutExtension(Process.GetCurrentProcessExecutableFilePath());

            string sProgramData;
            try
            {
                ZalviRo.Configuration.Common.SettingsFolders folders = new SettingsFolders();

                sProgramData = folders.GetRENRINOProgramDataFolder();
            }
            catch (Exception ex)
            {
                Kernel.OutputDebugString(string.Format("Exception in TraceCurrentMethod static constructor: {0}", ex));
                // Used when the settings folder cannot be read; the subfolder below is then made
                // under this fixed path.
                sProgramData = @"C:\ProgramData\AlreTia\RENRINO";
            }

            // Set log file path.
            try
            {

                sProgramData = Path.Combine(sProgramData, "ZalviRoDriverService_logs");
                Utilities.CreateCompressedDirectory(sProgramData);

                 
                _logFilePath = Path.Combine(sProgramData, LogFileName);

            }
            catch (Exception ex)
            {
                Kernel.OutputDebugString(string.Format("Exception while creating log file directory in TraceCurrentMethod static constructor: {0}", ex));
                // The fallback puts the log file directly in the fixed folder, without the
                // ZalviRoDriverService_logs subfolder.
                _logFilePath = Path.Combine(@"C:\ProgramData\AlreTia\RENRINO", LogFileName);
            }

        }

        internal static SimpleLogFileWriter CreateSimpleLogWriter()
        {
            // Local time picks the date, so the file changes at local midnight. The writer is
            // chosen once per object, so one traced call stays in one file.
            DateTime dt = DateTime.Now;
            string date = dt.ToString("yyyy-MM-dd");

            return new SimpleLogFileWriter(
                true,
                string.Format(_logFilePath, date),
                "ZalviRo.Driver.Service_lock");

        }

        public TraceCurrentMethod(string method)
        {
            this._method = method;

            // HasFlag checks only the LogFile bit, so other trace modes log to the debugger output
            // alone.
            if (Common.TraceCallMode.HasFlag(TraceCallMode.LogFile))
                _logWriter = CreateSimpleLogWriter();

            string message = "Entering " + _method;

            Log(message);
        }

        public void LogMessage(string message)
        {

            Log(message);
        }

        /// <summary>
        /// _disposed makes the Exiting line appear once, whether Dispose or the finalizer runs
        /// first.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                DateTime dt = DateTime.Now;

                string message = "Exiting " + _method;

                Log(message);

                if (disposing)
                {
                    // Free managed objects.
                }

                _disposed = true;
            }
        }

        ~TraceCurrentMethod()
        {
            Dispose(false);
        }

        public override void Dispose()
        {
            Dispose(true);
            // Keeps the finalizer from running after an explicit Dispose.
            GC.SuppressFinalize(this);
        }

        private void Log(string message)
        {
            Log(_logWriter, message);
        }

        internal static void Log(SimpleLogFileWriter logWriter,  string message)
        {
            DateTime dt = DateTime.Now;

            // Produces "[<round-trip timestamp>]-ZalviRo.Driver.Interop/<process name>:
            // <message>". For example, process "app" and message "Entering X" give
            // "[…]-ZalviRo.Driver.Interop/app: Entering X".
            message = string.Concat("[", dt.ToString("O"), "]-ZalviRo.Driver.Interop/", _currentProcessName, ": ", message);

            // Debug
            Kernel.OutputDebugString(message);

            // With no writer, as when LogFile is off, the line goes only to the debugger output.
            if (logWriter != null)
                logWriter.WriteLine(message);
        }

    }
}
