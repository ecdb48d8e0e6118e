/*
 * Reads environment variables with a fallback to the machine-wide registry store, and reports
 * processor architecture at three levels. Those levels are the bitness of the current process from
 * IntPtr.Size, the native OS architecture from GetNativeSystemInfo, and the architecture recorded
 * in an assembly file's metadata. The process check and the OS check can differ, since a 32-bit
 * process may run on a 64-bit OS. Overloads without flags pass the lenient defaults: no throwing
 * for variables, and 32-bit when the pointer size is unknown.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Reflection;
using System.IO;

// ReSharper disable InconsistentNaming
namespace ZalviRo.dordelix.Environment {
    public static class Helper
    {

        #region GetEnvironmentVariable

        /// <summary>
        /// Reads only the machine-level environment key, not per-user variables.
        /// </summary>
        public static string GetEnvironmentVariableFromRegistry(string variable, bool throwIfNotFound)
        {
            string retval = string.Empty;
            try
            {
                using (RegistryKey lk = Registry.LocalMachine)
                {
                    using (RegistryKey k = lk.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\Environment"))
                    {
                        // A value that is not a string, such as a DWORD, makes this cast throw;
                        // the catch then leaves retval empty.
                        retval = (string)k.GetValue(variable);
                        if (retval == null)
                        {
                            // retval is already null here, so with throwIfNotFound false a missing
                            // value returns null, while a key that cannot be opened returns
                            // string.Empty.
                            throw new Exception(@"HKLM\SYSTEM\CurrentControlSet\Control\Session Manager\Environment\" + variable);
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Every failure lands here, including a missing key, which makes k null and throws
                // on GetValue.
                if (throwIfNotFound)
                {
                    throw;
                }
            }
            return retval;
        }
        public static string GetEnvironmentVariableFromRegistry(string variable)
        {
            return GetEnvironmentVariableFromRegistry(variable, false);
        }

        /// <summary>
        /// Falls die angegebene Environment-Variable nicht über den bisherigen Weg gefunden wird
        /// (Leser bekommt vom Betriebssystem einen leeren String überreicht), wird sie über Direktzugriff
        /// im Registry gesucht.
        /// </summary>
        /// <param name="variable"></param>
        /// <returns></returns>
        public static string GetEnvironmentVariable(string variable, bool throwIfNotFound)
        {
            // A value that is null, empty or only whitespace in the process environment triggers
            // the registry lookup.
            string retval = System.Environment.GetEnvironmentVariable(variable);
            if (string.IsNullOrWhiteSpace(retval))
            {
                // suche im Registry direkt
                retval = GetEnvironmentVariableFromRegistry(variable, throwIfNotFound);
            }
            return retval;
        }

        public static string GetEnvironmentVariable(string variable)
        {
            return GetEnvironmentVariable(variable, false);
        }

        #endregion
        #region Processor Architecture

        /// <summary>
        /// Reports the bitness of the running process, not of the OS.
        /// </summary>
        public static bool IsRunningIn64BitMode(bool defaultTo32Bit)
        {
            if (IntPtr.Size == 8)
            {
                return true;
            }
            // With defaultTo32Bit true, any pointer size other than 8 gives false; otherwise only
            // a size of 4 gives false and any other size throws.
            if (defaultTo32Bit || (IntPtr.Size == 4))
            {
                return false;
            }
            throw new Exception("unable to detect if current process is running in 32 bit or 64 bit mode; unexpected IntrPtr.Size");
        }
        public static bool IsRunningIn64BitMode()
        {
            return IsRunningIn64BitMode(true);
        }

        public enum Platform
        {
            X86,
            X64,
            IA64,
            Unknown
        }
        #region Win32 GetNativeSystemInfo

        // Define the processor architecture codes.
        internal const ushort PROCESSOR_ARCHITECTURE_INTEL =   0;
        /// <summary>
        /// Values of wProcessorArchitecture as defined by the Windows API.
        /// </summary>
        internal const ushort PROCESSOR_ARCHITECTURE_IA64  =   6;
        internal const ushort PROCESSOR_ARCHITECTURE_AMD64 =   9;
        internal const ushort PROCESSOR_ARCHITECTURE_UNKNOWN = 0xFFFF;

        /// <summary>
        /// Passed by ref to native code, so field order and types must keep matching the native
        /// SYSTEM_INFO layout.
        /// </summary>
        internal struct SYSTEM_INFO
        {
            public ushort wProcessorArchitecture;   // Processor architecture
            public ushort wReserved;                // Reserved.
            public uint dwPageSize;                 // Page size
            public IntPtr lpMinimumApplicationAddress;  // Minimum app address
            public IntPtr lpMaximumApplicationAddress;  // Maximum app address
            public UIntPtr dwActiveProcessorMask;    // Active processors
            public uint dwNumberOfProcessors;       // Number of processors
            public uint dwProcessorType;            // Processor type
            public uint dwAllocationGranularity;    // Allocation granul.
            public ushort wProcessorLevel;          // Processor level
            public ushort wProcessorRevision;       // Processor revision
        }

        //Win32 GetNativeSystemInfo
        [DllImport("kernel32.dll")]
        // ReSharper disable once InconsistentNaming
        internal static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);
        #endregion
        // ReSharper disable once InconsistentNaming
        public static Platform GetPlatform()
        {
            // OS


            SYSTEM_INFO systemInfo = new SYSTEM_INFO();
            // Reports the native architecture even when the caller is a 32-bit process under
            // WOW64.
            GetNativeSystemInfo(ref systemInfo);
            // Any code other than the three mapped ones, including PROCESSOR_ARCHITECTURE_UNKNOWN,
            // returns Platform.Unknown.
            switch (systemInfo.wProcessorArchitecture)
            {
                case PROCESSOR_ARCHITECTURE_INTEL:
                    return Platform.X86;
                case PROCESSOR_ARCHITECTURE_IA64:
                    return Platform.IA64;
                case PROCESSOR_ARCHITECTURE_AMD64:
                    return Platform.X64;
                default:
                    return Platform.Unknown;
            }
        }

        /// <summary>
        /// Null assembly means the assembly holding this code; the result comes from the file's
        /// metadata, not from the running process.
        /// </summary>
        public static ProcessorArchitecture GetAssemblyProcessorArchitecture(Assembly assembly = null, ProcessorArchitecture? defaultValue = null)
        {
            try
            {
                if (null == assembly)
                {
                    assembly = Assembly.GetExecutingAssembly();
                }
                // Reads the assembly name from the full location path, so the result does not
                // depend on the current directory.
                AssemblyName asmname = AssemblyName.GetAssemblyName(
                    assembly.Location
                    );
                return asmname.ProcessorArchitecture;
            }
            catch (Exception)
            {
                // An empty Location, for example on an in-memory assembly, makes GetAssemblyName
                // throw, and the default value is returned here if one was given.
                if (defaultValue != null)
                {
                    return (ProcessorArchitecture)defaultValue;
                }
                throw;
            }
        }

        #endregion
    }
}
