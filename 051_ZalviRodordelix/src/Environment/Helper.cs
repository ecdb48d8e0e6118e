using System;
using System.Runtime.InteropServices;
using System.Reflection;
using Microsoft.Win32;

namespace ZalviRo.dordelix.Environment
{
    public static class Helper
    {
        [StructLayout(LayoutKind.Sequential)]
        internal struct SYSTEM_INFO
        {
            public ushort wProcessorArchitecture;
            public ushort wReserved;
            public uint dwPageSize;
            public IntPtr lpMinimumApplicationAddress;
            public IntPtr lpMaximumApplicationAddress;
            public UIntPtr dwActiveProcessorMask;
            public uint dwNumberOfProcessors;
            public uint dwProcessorType;
            public uint dwAllocationGranularity;
            public ushort wProcessorLevel;
            public ushort wProcessorRevision;
        }

        internal const ushort PROCESSOR_ARCHITECTURE_INTEL = 0;
        internal const ushort PROCESSOR_ARCHITECTURE_IA64 = 6;
        internal const ushort PROCESSOR_ARCHITECTURE_AMD64 = 9;
        internal const ushort PROCESSOR_ARCHITECTURE_UNKNOWN = 0xffff;
        [DllImport("kernel32.dll")]
        internal static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

        public static string GetEnvironmentVariableFromRegistry(string variable, bool throwIfNotFound)
        {
            string v = String.Empty;
            try
            {
                using (RegistryKey localMachine = Registry.LocalMachine)
                {
                    using (RegistryKey key = localMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\Environment"))
                    {
                        v = (string)key.GetValue(variable); //null or variable value anyway
                        if (v == null)
                            throw new Exception(@"HKLM\SYSTEM\CurrentControlSet\Control\Session Manager\Environment\" + variable);
                    }
                }
            }
            catch(System.Exception)
            {
                if (throwIfNotFound) throw;
            }
            return v;
        }

        public static string GetEnvironmentVariableFromRegistry(string variable)
        {
            return GetEnvironmentVariableFromRegistry(variable, false); // do not throw
        }

        public static string GetEnvironmentVariable(string variable, bool throwIfNotFound)
        {
            string variableValue = System.Environment.GetEnvironmentVariable(variable);
            if (String.IsNullOrWhiteSpace(variableValue))
                variableValue = GetEnvironmentVariableFromRegistry(variable, throwIfNotFound);
            return variableValue;
        }

        public static string GetEnvironmentVariable(string variable)
        {
            return GetEnvironmentVariable(variable, false); // do not throw
        }

        public static bool IsRunningIn64BitMode(bool defaultTo32Bit)
        {
            if (IntPtr.Size == 8)
                return true;
            else if (defaultTo32Bit || IntPtr.Size == 4)
                return false;
            else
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

        public static Platform GetPlatform()
        {
            SYSTEM_INFO si = new SYSTEM_INFO();
            GetNativeSystemInfo(ref si);

            switch (si.wProcessorArchitecture)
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

        public static ProcessorArchitecture GetAssemblyProcessorArchitecture(Assembly assembly = null, ProcessorArchitecture? defaultValue = default(System.Nullable<ProcessorArchitecture>) )
        {
            try
            {
                if (null == assembly)
                    assembly = Assembly.GetExecutingAssembly();
                AssemblyName asmName = AssemblyName.GetAssemblyName(assembly.Location);
                return asmName.ProcessorArchitecture;
            }
            catch (Exception
            #if DEBUG
                    e
            #endif
                                        )
            {
                if (defaultValue != null) return (ProcessorArchitecture)defaultValue;
                else throw;
            }
        }

    }
}
