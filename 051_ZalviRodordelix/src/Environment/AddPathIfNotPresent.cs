using System;
using System.Linq;

namespace ZalviRo.dordelix.Environment
{
    /// <summary>
    /// Adds a directory to this process's PATH only; the machine and user PATH in the registry are
    /// left unchanged.
    /// </summary>
    public class AddPathIfNotPresent
    {
        static object lockObj = new object();

        public AddPathIfNotPresent(string newPath)
        {
            addPathIfNotPresent(newPath, false);
        }
        public AddPathIfNotPresent(string newPath, bool addAsFirstPath)
        {
            addPathIfNotPresent(newPath, addAsFirstPath);
        }

        private static void addPathIfNotPresent(string newPath, bool addAsFirstPath)
        {
            // Whitespace-only input becomes empty after trimming and is ignored.
            newPath = newPath.Trim();
            if(newPath == string.Empty)
                return;
            // The match ignores case and one trailing backslash, so "C:\Tools" and "c:\tools\"
            // count as the same entry.
            string pathToSearch1 = newPath.ToLower();
            string pathToSearch2;
            if (newPath.EndsWith("\\"))
                pathToSearch2 = pathToSearch1.Substring(0, pathToSearch1.Length - 1);
            else
                pathToSearch2 = pathToSearch1 + "\\";

            // The lock makes read, check and append one step, so two threads adding the same path
            // cannot both append it.
            lock (AddPathIfNotPresent.lockObj)
            {
                string path = System.Environment.GetEnvironmentVariable("PATH");
                // in my testing of Environment.GetEnvironmentVariable("PATH") it returns
                // a ';' on the end of the PATH so we'll need to do StringSplitOptions.RemoveEmptyEntries
                // we can't do stringSplitOptions: StringSplitOptions.RemoveEmptyEntries in case someone
                // put several ';' one after another in the PATH
                int count = path.Split(';').Where(p => {return p.ToLower() == pathToSearch1 || p.ToLower() == pathToSearch2;}).Select(p => {return 1;}).Count();
                if (count == 0)
                {
                    // Keeps the separator in place so the new entry never merges with the last
                    // existing one.
                    if (!path.EndsWith(";"))
                        path += ";";
                    path += newPath;
                    path += ";";
                    System.Environment.SetEnvironmentVariable("PATH", path);
                }
            }
        }
    }
}
