/*
 * Appends lines to a log file, inserting the writing thread's id before the extension unless
 * DontIncludeThreadIdInFileName is set. The final name is computed on the first write after
 * construction or after FilePath is set. Each line opens, appends to and closes the file under a
 * lock on the instance.
 */
using System;
using System.IO;
using System.Reflection;

namespace ZalviRo.dordelix.Diagnostics
{
    public class FileLogger
    {
        private string filePath = "trace.log";
        public string FilePath
        {
            get
            {
                return filePath;
            }
            set
            {
                // A relative path set here is resolved against the executing assembly's folder.
                // Paths from the field default or the constructor are not, and stay relative to
                // the working directory.
                if (Path.IsPathRooted(value))
                    filePath = value;
                else
                    filePath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), value);
                currentFile = null;
            }
        }
        private string currentFile;

        public bool DontIncludeThreadIdInFileName { get; set; }

        public FileLogger()
        {
        }

        public FileLogger(string filePath)
        {
            this.filePath = filePath;
        }

        public void WriteLine(string s)
        {
            lock(this)
            {
                updateCurrentFile();
                using(StreamWriter w = File.AppendText(currentFile))
                {
                    w.WriteLine(s);
                }
            }
        }

        public void WriteLine(TraceHelper trace, ulong level, ulong subLevel, string s)
        {
            s = trace.GetLevelsText(level, subLevel) + s;
            WriteLine(s);
        }

        private void updateCurrentFile()
        {
            // Example: "trace.log" written by thread 1234 becomes "trace_1234.log". The name is
            // cached, so later threads write to the same file.
            if(currentFile == null)
                currentFile = Path.Combine(Path.GetDirectoryName(filePath), Path.GetFileNameWithoutExtension(filePath) + (DontIncludeThreadIdInFileName ? string.Empty : "_" + AppDomain.GetCurrentThreadId().ToString()) + Path.GetExtension(filePath));
        }
    }
}
