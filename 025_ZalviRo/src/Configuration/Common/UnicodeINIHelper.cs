using System;
using System.Collections.Generic;
using System.IO;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;

namespace ZalviRo.Configuration.Common
{
    /// <summary>
    /// Converts INI files to UTF-16 LE with a BOM before the Win32 profile API writes to them. The
    /// Win32 API then keeps writing in Unicode, not in the ANSI code page.
    /// </summary>
    static class UnicodeINIHelper
    {
        #region Private fields

        /// <summary>
        /// Per-process cache keyed by lowercased path. Entries are never removed, so a file cached
        /// as true is not checked again even if it is replaced during the process's lifetime.
        /// </summary>
        private static Dictionary<string, bool> mapUNICODEFiles = new Dictionary<string, bool>();

        /// <summary>
        /// UTF-16 LE BOM bytes.
        /// </summary>
        private static readonly byte[] BOM_UTF16LE = new byte[] { 0xff, 0xfe };

        private static object synchObject = new object();

        #endregion Private fields

        #region Private operations
        /// <summary>
        /// A hex digest keeps path characters such as backslashes out of the mutex name. In mutex
        /// names a backslash is reserved for the Global\ and Local\ prefixes. The result is always
        /// 32 uppercase hex characters, hashed over the UTF-16 bytes of the path.
        /// </summary>
        private static string md5(string s)
        {
            MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] inputBytes = Encoding.Unicode.GetBytes(s);
            byte[] hash = md5.ComputeHash(inputBytes);

            // Convert the byte array to hexadecimal string
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// OpenOrCreate means the check creates an empty file if none exists. Any I/O error counts
        /// as not Unicode, and that result is cached.
        /// </summary>
        private static bool isUnicode(string file)
        {
            if (mapUNICODEFiles.ContainsKey(file))
            {
                return mapUNICODEFiles[file];
            }
            
            bool bResult = false;

            try
            {
                using (FileStream stream = new FileStream(file, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    // A file shorter than two bytes cannot hold the BOM, so it counts as not
                    // Unicode.
                    if (stream.Length >= 2)
                    {
                        byte[] buffer = new byte[2];
                        int nBytes = stream.Read(buffer, 0, 2);
                        switch (nBytes)
                        {
                            case 1:
                                {
                                    byte[] buffer2 = new byte[1];
                                    nBytes = nBytes = stream.Read(buffer2, 1, 1);
                                    if (1 == nBytes)
                                    { 
                                        buffer[1] = buffer2[1];
                                        nBytes = 2;
                                    }
                                }
                                break;
                            case 2:
                                break;
                        }
                        if (2 == nBytes && buffer[0] == BOM_UTF16LE[0] && buffer[1] == BOM_UTF16LE[1])
                        {
                            bResult = true;
                        }
                    }
                }
            } catch(Exception) {
            }
            mapUNICODEFiles[file] = bResult;

            return bResult;
        }
        #endregion // Private operations

        #region Public operations
        /// <summary>
        /// Lowercasing makes the cache key and mutex name identical for any casing of the same
        /// path. The lock serialises threads in this process, and the named mutex serialises other
        /// processes.
        /// </summary>
        public static void MakeUnicode(string file)
        {
            file = file.ToLower();
            lock (synchObject)
            {
                if (isUnicode(file))
                {
                    return;
                }
                // Access rule to authorize 'Everyone' access to the unnamed mutex object.
                // If we don't do this, then only the security context of the current process
                // will be able to access the mutex. All other processes will fail in opening
                // the mutex.
                try {
                    // Without the Everyone rule, processes running under other accounts could not
                    // open the mutex.
                    MutexSecurity security = new MutexSecurity();
                    MutexAccessRule rule = new MutexAccessRule(new SecurityIdentifier(WellKnownSidType.WorldSid, null), MutexRights.FullControl, AccessControlType.Allow);
                    security.AddAccessRule(rule);
                    bool created;
                    string mutexName = "zalviro_ini_lock_" + md5(file);
                    // Opened without initial ownership. WaitOne has no timeout, so a holder that
                    // never releases blocks this call, and this thread keeps the in-process lock
                    // while it waits. If a holder dies, WaitOne throws AbandonedMutexException,
                    // and this thread then owns the mutex and carries on.
                    using (Mutex mutexIni = new Mutex(false, mutexName, out created, security))
                    {
                        try
                        {
                            mutexIni.WaitOne();
                        }
                        catch (AbandonedMutexException) { }

                        List<string> lLines = new List<string>();
                        try
                        {
                            // StreamReader honours an existing BOM and otherwise reads the ANSI code page. A
                            // missing file leaves the list empty, so an empty Unicode file is
                            // written.
                            using (TextReader source = new StreamReader(file, Encoding.Default, true))
                            {
                                string line;
                                while ((line = source.ReadLine()) != null)
                                {
                                    lLines.Add(line);
                                }
                            }
                        }
                        catch (FileNotFoundException) { }
                        catch (Exception)
                        {
                            // Nothing read, nothing written (e.g. a missing folder: the lowercased path on a
                            // case-sensitive file system): the mutex is released before the failure goes on,
                            // or this thread keeps it and every other thread waits for it.
                            mutexIni.ReleaseMutex();
                            throw;
                        }
                        try
                        {
                            // Encoding.Unicode emits the FF FE preamble, which is what isUnicode
                            // tests for. Rewriting line by line turns every line ending into CRLF
                            // and adds a final newline.
                            using (TextWriter target = new StreamWriter(file, false /*append*/, Encoding.Unicode))
                            {
                                foreach (string line in lLines)
                                {
                                    target.WriteLine(line);
                                }
                            }
                        }
                        finally
                        {
                            mutexIni.ReleaseMutex();
                        }
                    }
                    // Set only after a successful rewrite. On any failure the cache keeps false,
                    // so the next write tries the conversion again.
                    mapUNICODEFiles[file] = true;
                }
                catch (Exception)
                {
                }
            }
        }

        #endregion // Public operations
	}
}
