  /*
   * Wraps the Windows private-profile (INI) functions behind directories read from the registry,
   * and gates large work items through a size budget in megabytes. __Ini finds its directories
   * under a HKLM key or takes them from the caller, and joins each INI file name onto PrivatePath.
   * Every write or removal first passes that path to UnicodeINIHelper.MakeUnicode, which rewrites
   * a file without a UTF-16LE mark under a cross-process mutex so the wide-character profile calls
   * keep Unicode text. MemoryReservationManager.GetAccess hands out MemoryReservationTicket
   * objects and makes callers wait on a named auto-reset event while the budget is full. Disposing
   * a ticket calls ReleaseAccess, which returns the size and signals the event.
   * MemoryReservationException formats the manager's failures, and Ini only adds a bitness check
   * over its base class.
   */
  using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Collections.Generic;

using ZalviRo.Core.Win32;
using ZalviRo.dordelix.Environment;
using Microsoft.Win32;
using Microsoft.SqlServer.MessageBox;
using System.Windows.Forms;

namespace ZalviRo.dordelix.Misc
{
    /// <summary>
    /// Ini handling
    /// </summary>
    public class Ini : ZalviRo.Core.Win32.Ini
    {
        public Ini()
            : base()
        { }

        /// <summary>
        /// Rejects a request for 32-bit data in a 64-bit process by throwing ApplicationException
        /// after the base constructor has already run; otherwise it behaves like the parameterless
        /// constructor.
        /// </summary>
        public Ini(bool bRead32BitData)
            : this()
        {
            if (bRead32BitData && ZalviRo.Core.Environment.IsRunningIn64BitMode())
            {
                throw new System.ApplicationException("Ini ctor called with bRead32BitData = true while running in x64 mode; ");
            }
        }
   }

    public class __Ini
    {
        /// <summary>
        /// Public default for the ini argument; nothing in this class applies it automatically.
        /// </summary>
        public const string DEFAULT_SOURCES_INFOS_INI_FILE = "ALIASES.INI";

        /// <summary>
        /// Key read under HKEY_LOCAL_MACHINE; the Wow6432Node variant below is where a 64-bit
        /// process finds the 32-bit registry view of the same key.
        /// </summary>
        private const string RegistryPath = @"SOFTWARE\DataSet\General";
        private const string Wow6432NodeRegistryPath = @"SOFTWARE\Wow6432Node\DataSet\General";

        /// <summary>
        /// Directory that every profile read, write and removal here combines with the ini file
        /// name; PublicPath is stored but not used by those methods.
        /// </summary>
        public readonly string PrivatePath;
        public readonly string PublicPath;

        private static class win32
        {
            [DllImport("kernel32", EntryPoint = "WritePrivateProfileStringW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            public extern static int WritePrivateProfileString(string section, string key, string val, string filePath);

            [DllImport("kernel32", EntryPoint = "GetPrivateProfileStringW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            public extern static int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

            [DllImport("kernel32", EntryPoint = "GetPrivateProfileIntW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            public extern static int GetPrivateProfileInt(string section, string key, int def, string filePath);

            [DllImport("kernel32", EntryPoint = "GetPrivateProfileSectionW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            public extern static int GetPrivateProfileSection(string section, IntPtr lpReturnedString, int nSize, string lpFileName);

            [DllImport("kernel32", EntryPoint = "GetPrivateProfileSectionNamesW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            public extern static int GetPrivateProfileSectionNames(IntPtr lpszReturnBuffer, int nSize, string lpFileName);

            [DllImport("kernel32", EntryPoint = "WritePrivateProfileSectionW", CharSet = CharSet.Unicode, ExactSpelling = true, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
            public extern static int WritePrivateProfileSection(string section, string lpString, string lpFileName);
        }
        
        /// <summary>
        /// Reads both directories from an already opened key; a null key means the key does not
        /// exist and is reported with the path text. Missing values give the empty-string defaults
        /// rather than an exception. A non-string value makes the cast throw, which propagates for
        /// Installation Path but is caught for Private Path.
        /// </summary>
        protected virtual void init(RegistryKey key, string registryPath, out string privatePath, out string publicPath)
        {
            if (key == null)
            {
                throw new Exception(@"HKLM\" + registryPath + " not found.");
            }

            try
            {
                publicPath = (string)key.GetValue("Installation Path", "");
            }
            catch (Exception)
            {
                throw;
            }

            try
            {
                privatePath = (string)key.GetValue("Private Path", "");
            }
            catch (Exception)
            {
                // When called from the registry constructors, publicPath is the PublicPath field
                // itself, so this copies the installation path just read.
                privatePath = PublicPath;
            }
        }

        /// <summary>
        /// Uses the registry view that matches the process bitness and throws if the key is
        /// missing.
        /// </summary>
        public __Ini()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(RegistryPath);
            this.init(key, RegistryPath, out PrivatePath, out PublicPath);
        }

        /// <summary>
        /// With bRead32BitData in a 64-bit process the Wow6432Node key is opened to reach 32-bit
        /// data; a 32-bit process already sees that view through the plain path.
        /// </summary>
        public __Ini(bool bRead32BitData)
        {
            string registryPath;
            if (bRead32BitData && Environment.Helper.IsRunningIn64BitMode())
                registryPath = __Ini.Wow6432NodeRegistryPath;
            else
                registryPath = __Ini.RegistryPath;
            RegistryKey key = Registry.LocalMachine.OpenSubKey(registryPath);
            this.init(key, RegistryPath, out PrivatePath, out PublicPath);
        }

        /// <summary>
        /// Takes the directories from the caller and never touches the registry.
        /// </summary>
        public __Ini(string privatePath, string publicPath)
        {
            this.PrivatePath = privatePath;
            this.PublicPath = publicPath;
        }

        /// <summary>
        /// One directory serves as both the private and the public path.
        /// </summary>
        public __Ini(string publicPath)
        {
            this.PrivatePath = publicPath;
            this.PublicPath = publicPath;
        }


        //
        // GetProfileString
        //
        // retrieve the value of a specified entry in a given section using the given ini file
        //
        public string GetProfileString(string section, string entry, string def, string ini)
        {
            return this.GetProfileString(section, entry, def, ini, 256);
        }

        /// <summary>
        /// Grows the buffer until the value fits. GetPrivateProfileString returns size - 1 when it
        /// had to truncate, so the size doubles and the call repeats while the truncated attempt
        /// used at most 4096 characters. Sizes from 2 to 31 are raised to 32. Example: a
        /// 300-character value with size 256 returns 255, so size becomes 512 and the second call
        /// returns 300. From the default 256 the largest buffer tried is 8192, and a value still
        /// longer comes back truncated.
        /// </summary>
        public string GetProfileString(string section, string entry, string def, string ini, int size)
        {
            if (size < 2)
            { throw new ArgumentException("size must be greater than 1"); }

            if (size < 32)
            {
                size = 32;
            }

            while (true)
            {
                // The builder gets 16 characters more capacity than the size the API is told to
                // fill.
                StringBuilder strbuilder = new StringBuilder(size + 16);
                if (__Ini.win32.GetPrivateProfileString(section, entry, def, strbuilder, size, buildIniPath(PrivatePath, ini)) == size - 1 && size <= 4096)
                {
                    size *= 2;
                    continue;
                }
                return strbuilder.ToString();
            }
        }

        //
        // WriteProfileString
        //
        // write the value of a specified entry in a given section using the given ini file
        //
        public void WriteProfileString(string section, string entry, string val, string ini)
        {
            // Converting the file to UTF-16 with a mark first makes the wide-character write store
            // the text as Unicode in the file.
            string name = buildIniPath(PrivatePath, ini);
            UnicodeINIHelper.MakeUnicode(name);
            __Ini.win32.WritePrivateProfileString(section, entry, val, name);
        }

        //
        // GetProfileInt
        //
        // retrieve the value of a specified integer entry in a given section using the given ini file
        //
        public int GetProfileInt(string section, string entry, int def, string ini)
        {
            // The profile API does the parsing and returns def when the entry is not found; reads
            // need no Unicode conversion.
            string filePath = buildIniPath(PrivatePath, ini);
            return __Ini.win32.GetPrivateProfileInt(section, entry, def, filePath);
        }

        /// <summary>
        /// Reads the entry as text, with def's decimal form as the default, then parses it. A 0x
        /// prefix, which Convert.ToUInt64 accepts in base 16, selects hex; anything else is
        /// decimal. Examples: "0X1F" becomes "0x1f" and gives 31, and " 42 " gives 42 after
        /// trimming. Negative, overflowing or non-numeric text falls back to def.
        /// </summary>
        public ulong GetProfileULong(string section, string entry, ulong def, string ini)
        {
            string valres = GetProfileString(section, entry, def.ToString(), ini).Trim().ToLower();

            ulong res;
            int BASE = 10;
            try
            {
                if (valres.StartsWith("0x"))
                    BASE = 16;
                res = Convert.ToUInt64(valres, BASE);
            }
            catch (Exception)
            {
                res = def;
            }
            return res;
        }
        //
        // WriteProfileInt
        //
        // writes an integer value to the specified entry in a given section using the given ini file
        //
        public void WriteProfileInt(string section, string entry, int val, string ini)
        {
            string strval = val.ToString();
            this.WriteProfileString(section, entry, strval, ini);
        }

        /// <summary>
        /// Booleans are stored as 1 or 0, so GetProfileInt reads them back as integers.
        /// </summary>
        public void WriteProfileInt(string section, string entry, bool val, string ini)
        {
            this.WriteProfileInt(section, entry, val ? 1 : 0, ini);
        }

        /// <summary>
        /// Hex values get a 0x prefix and at least eight uppercase digits so GetProfileULong
        /// recognises and parses them back. For example 255 is written as 0x000000FF, while larger
        /// values simply print more digits. Any BASE other than 16 writes decimal.
        /// </summary>
        private void writeProfileULong(string section, string entry, ulong val, int BASE, string ini)
        {
            string strval;
            if (BASE == 16)
                strval = "0x" + val.ToString("X8");
            else
                strval = val.ToString();
            this.WriteProfileString(section, entry, strval, ini);
        }
        public void WriteProfileULong(string section, string entry, ulong val, bool hex, string ini)
        {
            writeProfileULong(section, entry, val, hex ? 16 : 10, ini);
        }
        public void WriteProfileULong(string section, string entry, ulong val, string ini)
        {
            writeProfileULong(section, entry, val, 10, ini);
        }

        /// <summary>
        /// Fetches the double-null-terminated list of section names into unmanaged memory of SIZE
        /// characters. The API returns SIZE - 2 when the list did not fit, so the buffer doubles
        /// and is refilled. The returned count excludes the final null, so copying n - 1 characters
        /// also drops the separator after the last name. Example: sections A and B come back as
        /// A\0B\0\0 with n = 4; the copied A\0B splits into [A, B]. With no sections, n is 0 and
        /// the result is one empty string.
        /// </summary>
        public string[] ReadSections(string ini)
        {
            string[] sectionsArray = new string[] { };

            int SIZE = 2048;

            StringBuilder sb = new StringBuilder();
            string filePath = buildIniPath(PrivatePath, ini);
            while (true)
            {
                IntPtr lpsz = IntPtr.Zero;
                try
                {
                    // SIZE counts characters and the wide-character API writes two bytes each,
                    // hence SIZE * 2 bytes; the finally block frees every attempt's buffer,
                    // including one abandoned by continue.
                    lpsz = Marshal.AllocCoTaskMem(SIZE * 2);
                    int n = __Ini.win32.GetPrivateProfileSectionNames(lpsz, SIZE, filePath);
                    if (n == SIZE - 2)
                    {
                        SIZE *= 2;
                        continue;
                    }

                    for (int j = 0; j < n - 1; j++)
                    {
                        // Reads one UTF-16 code unit at byte offset j * 2 from the start of the
                        // buffer.
                        sb.Append((char)Marshal.ReadInt16(new IntPtr(((long)lpsz) + j * 2)));
                    }
                    break;
                }
                finally
                {
                    if (IntPtr.Zero != lpsz)
                        Marshal.FreeCoTaskMem(lpsz);
                }
            }

            string s = sb.ToString();
            sectionsArray = s.Split('\0');
            return sectionsArray;
        }

        /// <summary>
        /// Uses the same buffer growth and copying as ReadSections, but for the key=value lines of
        /// one section. Each line is cut at its first '=' and only the key part is kept, so the
        /// result lists entry names, not values. A line without '=' is returned whole, and an empty
        /// or missing section yields one empty string.
        /// </summary>
        public string[] ReadSection(string section, string ini)
        {
            int SIZE = 2048;

            StringBuilder strBuilder = new StringBuilder();
            string filePath = buildIniPath(PrivatePath, ini);
            while (true)
            {
                IntPtr lpsz = IntPtr.Zero;
                try
                {
                    lpsz = Marshal.AllocCoTaskMem(SIZE * 2);
                    int n = __Ini.win32.GetPrivateProfileSection(section, lpsz, SIZE, filePath);
                    if (n == SIZE - 2)
                    {
                        SIZE *= 2;
                        continue;
                    }

                    for (int j = 0; j < n - 1; j++)
                    {
                        strBuilder.Append((char)Marshal.ReadInt16(new IntPtr(((long)lpsz) + j * 2)));
                    }
                    break;
                }
                finally
                {
                    if (IntPtr.Zero != lpsz)
                        Marshal.FreeCoTaskMem(lpsz);
                }
            }

            string s = strBuilder.ToString();
            string[] sectionsArray = s.Split('\0');

            List<string> parameterList = new List<string>();
            foreach (string sMap in sectionsArray)
            {
                string sItem = sMap.Split('=')[0];
                parameterList.Add(sItem);
            }

            return parameterList.ToArray();
        }

        //
        // RemoveSection
        //
        // removes the specified section using the given ini file
        //
        public void RemoveSection(string section, string ini)
        {
            string name = buildIniPath(PrivatePath, ini);
            UnicodeINIHelper.MakeUnicode(name);
            // A null key tells the profile API to delete the whole section with all its entries.
            __Ini.win32.WritePrivateProfileString(section, null, null, name);
        }

        //
        // RemoveEntry
        //
        // removes the specified entry in a given section using the given ini file
        //
        public void RemoveEntry(string section, string entry, string ini)
        {
            string name = buildIniPath(PrivatePath, ini);
            UnicodeINIHelper.MakeUnicode(name);
            // A null value deletes just this entry and leaves the rest of the section.
            __Ini.win32.WritePrivateProfileString(section, entry, null, name);
        }

        /// <summary>
        /// Opens the same key the registry constructors read, disposes it at once and reports
        /// whether it exists. Calling this first avoids the exception the parameterless constructor
        /// throws when the key is absent. With bRead32bitRegistry in a 64-bit process it checks the
        /// Wow6432Node path.
        /// </summary>
        public static bool IsDataSetKeyPresent(bool bRead32bitRegistry = false)
        {
            string registryPath;
            if (bRead32bitRegistry)
            {
                if (Environment.Helper.IsRunningIn64BitMode())
                    registryPath = __Ini.Wow6432NodeRegistryPath;
                else
                    registryPath = __Ini.RegistryPath;
            }
            else
            {
                registryPath = __Ini.RegistryPath;
            }

            RegistryKey key = Registry.LocalMachine.OpenSubKey(registryPath);
            if (key == null)
            { return false; }
            key.Dispose();
            return true;
        }


        //private methods
        private static string buildIniPath(string privatePath, string ini)
        {
            if (privatePath == null)
                return ini;
            return Path.Combine(privatePath, ini);
        }
    }

    /// <summary>
    /// Failure raised by MemoryReservationManager, with an enum value that tells size-limit,
    /// timeout and cancellation cases apart; overloads without a type use Generic.
    /// </summary>
    public class MemoryReservationException : ZalviRoException<MemoryReservationExceptionEnum>
    {

        public MemoryReservationException(string msg, MemoryReservationExceptionEnum type)
            : base(msg, null, type)
        { }

        public MemoryReservationException(string msg)
            : base(msg, null, MemoryReservationExceptionEnum.Generic)
        { }

        public MemoryReservationException(string msg, Exception innerException, MemoryReservationExceptionEnum type)
            : base(msg, innerException, type)
        { }

        public MemoryReservationException(string msg, Exception innerException)
            : base(msg, innerException, MemoryReservationExceptionEnum.Generic)
        { }

        /// <summary>
        /// Always throws; the message states the full configured wait rather than the time left.
        /// </summary>
        public static void ThrowTimeout(string objectName, int sizeInMB, int delayInSec)
        {
            string msg = "Timeout (" + delayInSec.ToString() + " sec) while waiting for access for " + BuildObjectAndSizeString(objectName, sizeInMB);
            throw new MemoryReservationException(msg, MemoryReservationExceptionEnum.Timeout);
        }

        public static void ThrowCancelled(string objectName, int sizeInMB)
        {
            string msg = "Cancelled while waiting for access for " + MemoryReservationException.BuildObjectAndSizeString(objectName, sizeInMB);
            throw new MemoryReservationException(msg, MemoryReservationExceptionEnum.Cancelled);
        }

        /// <summary>
        /// Formats the object as its name in brackets followed by its size. A null or blank name
        /// shows as undefined. Example: (" log ", 5) gives "[log] (around 5 MB)".
        /// </summary>
        public static string BuildObjectAndSizeString(string objectName, int sizeInMB)
        {
            if (null == objectName)
            { objectName = string.Empty; }
            objectName = objectName.Trim();
            string msg = "[" + ((string.Empty == objectName) ? "undefined" : objectName) + "] (around " + sizeInMB.ToString() + " MB)";
            return msg;
        }
    }

    /// <summary>
    /// One granted reservation; the flag makes repeated Dispose calls return early, and the manager
    /// also ignores tickets it no longer tracks.
    /// </summary>
    public class MemoryReservationTicket : IDisposable
    {
        private MemoryReservationManager manager;
        private int objectSizeInMB;
        bool _disposed = false;

        public int ObjectSizeInMB
        {
            get
            {
                return objectSizeInMB;
            }
        }

        public MemoryReservationTicket(MemoryReservationManager manager, int objectSizeInMB)
        {
            this.manager = manager;
            this.objectSizeInMB = objectSizeInMB;
        }

        /// <summary>
        /// The disposing argument is not consulted, and there is no finalizer here, so the size
        /// goes back only through an explicit Dispose or a using block.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            { return; }

            manager.ReleaseAccess(this);
            _disposed = true;
        }

        virtual public void Dispose()
        {
            Dispose(true);
        }
    }

    public class MemoryReservationManager
    {
        /// <summary>
        /// Prefix of the kernel event name; the id of the thread that builds the manager is
        /// appended.
        /// </summary>
        readonly string eventBaseName = "tq_access_release_event_";
        private int maxFilesSizeInMB;
        /// <summary>
        /// Any request up to this size is granted at once, even when it pushes the total past
        /// maxFilesSizeInMB.
        /// </summary>
        private int alwaysAllowedMaxFilesSizeInMB;
        private int currentFilesSizeInMB;
        /// <summary>
        /// Upper bound in milliseconds on each single wait, so the loop wakes to re-check the
        /// deadline and pump messages; int.MaxValue leaves the bound to the remaining delay.
        /// </summary>
        private int delayWaitForObject = int.MaxValue;
        /// <summary>
        /// Tickets granted and not yet released; ReleaseAccess subtracts only the sizes of tickets
        /// it removes from here, so releasing twice changes nothing.
        /// </summary>
        private HashSet<MemoryReservationTicket> knownTickets = new HashSet<MemoryReservationTicket>();
        /// <summary>
        /// Incremented by every release under the lock; waiters compare it with the value they last
        /// saw to tell whether a release happened while they waited.
        /// </summary>
        private int releaseGeneration = 0;

        /// <summary>
        /// Per-thread total of granted sizes, shared by every manager used on that thread;
        /// GetAccess checks it to refuse waiting by a thread that already holds space.
        /// </summary>
        [ThreadStatic]
        static int currentFilesSizeInMBByThread;

        private System.Threading.EventWaitHandle accessReleasedEvent;
        private bool doEventEnabled;

        public int DelayWaitForObject
        {
            get
            {
                return this.delayWaitForObject;
            }
            set
            {
                delayWaitForObject = value;
            }
        }

        /// <summary>
        /// When true the wait loop calls Application.DoEvents before each wait so a UI thread keeps
        /// handling messages while it blocks.
        /// </summary>
        public bool DoEventsEnabled
        {
            get
            {
                return doEventEnabled;
            }
            set
            {
                doEventEnabled = value;
            }
        }

        /// <summary>
        /// Both limits are in MB; the release event is created here, before any GetAccess call
        /// needs it.
        /// </summary>
        public MemoryReservationManager(int maxFilesSizeInMB, int alwaysAllowedMaxFilesSizeInMB)
        {
            this.maxFilesSizeInMB = maxFilesSizeInMB;
            this.alwaysAllowedMaxFilesSizeInMB = alwaysAllowedMaxFilesSizeInMB;
            this.currentFilesSizeInMB = 0;
            createAccessReleasedEvent();
        }

        public MemoryReservationTicket GetAccess(string objectName, int objectSizeInMB, int delayInSec)
        {
            return GetAccess(false, objectName, objectSizeInMB, delayInSec, null);
        }

        public MemoryReservationTicket GetAccess(string objectName, int objectSizeInMB, int delayInSec, System.Threading.EventWaitHandle cancelEvent)
        {
            return GetAccess(false, objectName, objectSizeInMB, delayInSec, cancelEvent);
        }

        /// <summary>
        /// Loops until the request fits. Under the lock it grants a ticket when the new total stays
        /// within maxFilesSizeInMB or the request alone is within alwaysAllowedMaxFilesSizeInMB.
        /// Otherwise it throws at once if nothing is reserved or this thread already holds space;
        /// if not, it waits outside the lock on the release event and the optional cancelEvent.
        /// Example: with max 100, always-allowed 10 and current 95, a 20 MB request waits, while 5
        /// MB (total 100) or 8 MB (within 10) is granted.
        /// </summary>
        public MemoryReservationTicket GetAccess(bool ignoreCurrentThreadUsedSize, string objectName, int objectSizeInMB, int delayInSec, System.Threading.EventWaitHandle cancelEvent)
        {
            MemoryReservationTicket ticket = null;
            bool unavailable = true;
            double delay = delayInSec;
            DateTime lastTimePointWhileWaiting = DateTime.Now;
            System.Threading.WaitHandle[] waitHandles = null;
            bool waitedBefore = false;
            int seenReleaseGeneration = 0;

            // Sizes below 1 MB, zero and negatives included, count as 1, so every ticket moves the
            // totals.
            objectSizeInMB = objectSizeInMB < 1 ? 1 : objectSizeInMB;
            while (unavailable)
            {
                lock (this)
                {
                    if (objectSizeInMB + this.currentFilesSizeInMB <= this.maxFilesSizeInMB ||
                        objectSizeInMB <= this.alwaysAllowedMaxFilesSizeInMB)
                    {
                        ticket = new MemoryReservationTicket(this, objectSizeInMB);
                        knownTickets.Add(ticket);

                        this.currentFilesSizeInMB += objectSizeInMB;
                        currentFilesSizeInMBByThread += objectSizeInMB;
                        unavailable = false;
                    }
                    else
                    {
                        // With nothing reserved, no release can ever free more room, so waiting
                        // could only end in a timeout.
                        if (0 == this.currentFilesSizeInMB)
                        {
                            string msg = "size of " + MemoryReservationException.BuildObjectAndSizeString(objectName, objectSizeInMB) +
                                         " exceeds the configured limit (" + this.maxFilesSizeInMB.ToString() + " MB)";
                            throw new MemoryReservationException(msg, MemoryReservationExceptionEnum.SizeExceedsLimit);
                        }
                        // A thread that waits while holding its own reservations may need space
                        // only it can release; unless ignoreCurrentThreadUsedSize is set this is
                        // an error instead of a wait.
                        if (!ignoreCurrentThreadUsedSize && 0 < currentFilesSizeInMBByThread)
                        {
                            string msg = "The current thread has used " + currentFilesSizeInMBByThread.ToString() + "MB and the size of [" + objectName + "] (around " +
                                         objectSizeInMB.ToString() + " MB) exceeds the configured limit (" + this.maxFilesSizeInMB.ToString() + " MB)";
                            throw new MemoryReservationException(msg, MemoryReservationExceptionEnum.SizePlusCurrentThreadSizeExceedsLimit);
                        }
                        // Pass a release signal that this waiter cannot use on to another waiter.
                        if (waitedBefore && seenReleaseGeneration != this.releaseGeneration)
                        {
                            accessReleasedEvent.Set();
                        }
                        // Remembers the generation seen on this pass so the next pass can tell
                        // whether the signal it woke on came from a release it could not use.
                        seenReleaseGeneration = this.releaseGeneration;
                        waitedBefore = true;
                    }
                }

                if (unavailable)
                {
                    // Built once and reused across passes; index 0 is the release event and index
                    // 1 the cancel event, matching the cases of the switch below.
                    if (null == waitHandles)
                    {
                        if (null == cancelEvent)
                        {
                            waitHandles = new System.Threading.EventWaitHandle[] { accessReleasedEvent };
                        }
                        else
                        {
                            waitHandles = new System.Threading.EventWaitHandle[] { accessReleasedEvent, cancelEvent };
                        }
                    }

                    bool bWaitingIsOver = false;
                    while (!bWaitingIsOver)
                    {
                        if (this.DoEventsEnabled)
                        {
                            Application.DoEvents();
                        }

                        // Charges the time since the last check against the remaining budget, so
                        // time spent in DoEvents and in waits both counts. Example: delayInSec 30
                        // with DelayWaitForObject 10000 leaves 20, then 10, then 0 after three
                        // timed-out waits, and the fourth check throws.
                        TimeSpan interval = (DateTime.Now - lastTimePointWhileWaiting);
                        delay -= interval.TotalSeconds;
                        if (0 >= delay)
                        {
                            MemoryReservationException.ThrowTimeout(objectName, objectSizeInMB, delayInSec);
                        }
                        lastTimePointWhileWaiting = DateTime.Now;
                        // Truncating to whole seconds means that with under one second left the
                        // timeout is 0, and WaitAny polls without blocking until the delay runs
                        // out.
                        int waitingInterval = ((int)delay) * 1000;
                        if (this.delayWaitForObject < waitingInterval)
                        {
                            waitingInterval = this.delayWaitForObject;
                        }
                        // WaitAny returns the index of the signalled handle, or WaitTimeout, which
                        // takes the default branch and loops to re-check the deadline. A release
                        // signal, consumed by the auto-reset event, ends the inner loop so the
                        // outer loop retries the reservation.
                        int eventFlag = System.Threading.WaitHandle.WaitAny(waitHandles, waitingInterval);
                        switch (eventFlag)
                        {
                            case 0: //accessReleasedEvent
                                bWaitingIsOver = true;
                                break;
                            case 1: //cancelEvent
                                MemoryReservationException.ThrowCancelled(objectName, objectSizeInMB);
                                break; //Just to be clear what we're doing -- also to avoid a warning
                            default:
                                break;
                        }
                    }
                }
            }
            return ticket;
        }

        /// <summary>
        /// Runs under the same lock as GetAccess. Unknown or already released tickets are ignored.
        /// Otherwise the size is returned to both totals, the generation is bumped and the
        /// auto-reset event is set, which wakes one waiter.
        /// </summary>
        public void ReleaseAccess(MemoryReservationTicket ticket)
        {
            lock (this)
            {
                if (!knownTickets.Remove(ticket))
                { return; }
                this.currentFilesSizeInMB -= ticket.ObjectSizeInMB;
                currentFilesSizeInMBByThread -= ticket.ObjectSizeInMB;
                unchecked { releaseGeneration++; }
                accessReleasedEvent.Set();
            }
        }

        /// <summary>
        /// Virtual hook for the event's access list; the default grants the world (Everyone) SID
        /// full control, so other accounts opening the same event name can wait on it and set it.
        /// </summary>
        protected virtual System.Security.AccessControl.EventWaitHandleAccessRule[] createEventAccessRules()
        {
            System.Security.Principal.SecurityIdentifier sid = new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null);
            System.Security.AccessControl.EventWaitHandleRights rights = System.Security.AccessControl.EventWaitHandleRights.FullControl;
            System.Security.AccessControl.AccessControlType types = System.Security.AccessControl.AccessControlType.Allow;
            System.Security.AccessControl.EventWaitHandleAccessRule rule = new System.Security.AccessControl.EventWaitHandleAccessRule(sid, rights, types);
            return new System.Security.AccessControl.EventWaitHandleAccessRule[] { rule };
        }

        private System.Security.AccessControl.EventWaitHandleSecurity createEventSecurity()
        {
            System.Security.AccessControl.EventWaitHandleAccessRule[] rules = createEventAccessRules();
            System.Security.AccessControl.EventWaitHandleSecurity security = new System.Security.AccessControl.EventWaitHandleSecurity();
            foreach (System.Security.AccessControl.EventWaitHandleAccessRule rule in rules)
            {
                security.AddAccessRule(rule);
            }

            return security;
        }

        /// <summary>
        /// Creates or opens a named, initially unsignalled auto-reset event. Because the name ends
        /// with the constructing thread's id, managers built on the same thread open the same
        /// kernel event. The security object takes effect only when the event is newly created.
        /// </summary>
        private void createAccessReleasedEvent()
        {
            System.Security.AccessControl.EventWaitHandleSecurity eventSecurity = createEventSecurity();
            bool eventCreated;
            string eventName = eventBaseName + AppDomain.GetCurrentThreadId().ToString();
            this.accessReleasedEvent = new System.Threading.EventWaitHandle(false, System.Threading.EventResetMode.AutoReset, eventName, out eventCreated, eventSecurity);
        }

    }

    /// <summary>
    /// Ensures an INI file starts with the UTF-16LE byte-order mark, converting its lines from the
    /// system default encoding. mapUNICODEFiles caches the answer per lower-cased path for the life
    /// of the process, so a path checked once is not inspected again. Only MakeUnicode touches the
    /// cache, and it does so under synchObject.
    /// </summary>
    public static class UnicodeINIHelper
    {
        private static Dictionary<string, bool> mapUNICODEFiles = new Dictionary<string, bool>();
        private static byte[] BOM_UTF16LE = new byte[] { 0xFF, 0xFE };
        private static object synchObject = new object();

        /// <summary>
        /// Hashes the UTF-16 bytes of the path to 32 uppercase hex characters, giving a
        /// fixed-length mutex name free of the path's separators.
        /// </summary>
        private static string md5(string s)
        {
            System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create();
            byte[] buffer = System.Text.Encoding.Unicode.GetBytes(s);
            byte[] rgBuves = md5.ComputeHash(buffer);
            var sb = new StringBuilder();
            for (int i = 0; i < rgBuves.Length; i++)
            {
                sb.Append(rgBuves[i].ToString("X2"));
            }
            return sb.ToString();
        }

        /// <summary>
        /// On a cache miss the file is opened with OpenOrCreate, so a missing file is created
        /// empty. The result is true only when the first two bytes are FF FE. Files shorter than
        /// two bytes and any I/O error count as not Unicode.
        /// </summary>
        private static bool isUnicode(string file)
        {
            if (mapUNICODEFiles.ContainsKey(file))
            { return mapUNICODEFiles[file]; }

            bool bIsUnicode = false;

            try
            {
                using (FileStream fileStream = new FileStream(file, FileMode.OpenOrCreate, FileAccess.Read, FileShare.ReadWrite))
                {
                    if (2 <= fileStream.Length)
                    {
                        byte[] buffer = new byte[2];
                        int nRes = fileStream.Read(buffer, 0, 2);
                        switch (nRes)
                        {
                            case 1: //should not happen on correctly formed/accessed file, but let try again if it does
                                byte[] bx = new byte[1];
                                nRes = nRes = fileStream.Read(bx, 1, 1);
                                if (1 == nRes)
                                {
                                    buffer[1] = bx[1];
                                    nRes = 2;
                                }
                                break;
                            //now for other values of nRes
                            case 2: //do nothing
                                break;
                            default://all other values ==> we stay safe, and guess useless for a read on a file => we can stop
                                break;//do nothing
                        }
                        if (2 == nRes) //did read 2 bytes
                        {
                            if (buffer[0] == BOM_UTF16LE[0] &&
                                buffer[1] == BOM_UTF16LE[1])
                            { bIsUnicode = true; }
                        }
                    }
                }
            }
            catch (Exception)
            { }
            // The result is cached either way, including false after an exception.
            mapUNICODEFiles[file] = bIsUnicode;
            return bIsUnicode;
        }

        /// <summary>
        /// Lower-cases the path so the cache key and mutex name ignore case. Inside this process
        /// synchObject serialises callers, and across processes a named mutex derived from the path
        /// hash does. It then reads every line with the default ANSI code page, letting a
        /// byte-order mark override it, and rewrites the file as UTF-16LE with a mark. Any failure
        /// is swallowed and the file stays unmarked, so the cached false makes the next call try
        /// again.
        /// </summary>
        public static void MakeUnicode(string file)
        {
            file = file.ToLower();
            lock (synchObject)
            {
                if (isUnicode(file)) return;
                try
                {
                    System.Security.AccessControl.MutexSecurity mutexSecurity = new System.Security.AccessControl.MutexSecurity();
                    System.Security.AccessControl.MutexAccessRule farToEveryone = new System.Security.AccessControl.MutexAccessRule(
                                                                                                new System.Security.Principal.SecurityIdentifier(System.Security.Principal.WellKnownSidType.WorldSid, null), 
                                                                                                System.Security.AccessControl.MutexRights.FullControl,
                                                                                                System.Security.AccessControl.AccessControlType.Allow);
                    mutexSecurity.AddAccessRule(farToEveryone);
                    bool bNewlyCreated;
                    string sMutexNameHash = "zalviro_ini_lock_" + md5(file); 
                    // Created unowned; if a mutex of this name already exists it is opened
                    // instead, so processes converting the same file wait for each other here.
                    using (System.Threading.Mutex mutex = new System.Threading.Mutex(false, sMutexNameHash, out bNewlyCreated, mutexSecurity))
                    {
                        // A holder that died leaves the mutex abandoned: this thread then owns it and carries on.
                        try
                        {
                            mutex.WaitOne();
                        }
                        catch (System.Threading.AbandonedMutexException) { }
                        System.Collections.Generic.List<string> lines = new List<string>();
                        try
                        {
                            using (TextReader tr = new StreamReader(file, Encoding.Default, true))
                            {
                                string line;
                                while ((line = tr.ReadLine()) != null)
                                    lines.Add(line);
                            }
                        }
                        catch (FileNotFoundException)
                        { }

                        try
                        {
                            // Overwrites the whole file; Encoding.Unicode emits the FF FE preamble
                            // that isUnicode checks for.
                            using (TextWriter tw = new StreamWriter(file, false, Encoding.Unicode))
                            {
                                foreach (string line in lines)
                                    tw.WriteLine(line);
                            }
                        }
                        finally
                        {
                            // Released in finally so a failed write does not leave other processes
                            // blocked on the mutex.
                            mutex.ReleaseMutex();
                        }
                    }

                    // Reached only after a successful rewrite; an exception skips it and leaves
                    // the cached false in place.
                    mapUNICODEFiles[file] = true;
                }
                catch (Exception)
                { }
            }
        }
    }
}
