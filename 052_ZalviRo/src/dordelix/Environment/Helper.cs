using System;
using System.Linq;
using Microsoft.Win32;
using System.Runtime.InteropServices;
using System.Reflection;
using System.IO;

namespace ZalviRo.dordelix.Environment
{
   public static class Helper
   {
      public enum Platform
      {
         X86,
         X64,
         IA64,
         Unknown
      }
      //see http://msdn.microsoft.com/en-us/library/ee618013.aspx
      internal const ushort PROCESSOR_ARCHITECTURE_INTEL = 0;  //32 bits windows
      internal const ushort PROCESSOR_ARCHITECTURE_IA64 = 6;    //Itanium WOW
      internal const ushort PROCESSOR_ARCHITECTURE_AMD64 = 9;   //64 bits windows
      internal const ushort PROCESSOR_ARCHITECTURE_UNKNOWN = 0xffff; //unknown (new version of windows, never access to it before)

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
      //see http://msdn.microsoft.com/fr-fr/library/ms724381.aspx
      [DllImport("kernel32.dll")]
      internal static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);



      /// <summary>
      /// Get an environment from local machine registry.
      /// </summary>
      /// <param name="variable">The environment variable</param>
      /// <param name="throwIfNotFound">Tell if the function should throw an exception if the variable is not found.</param>
      /// <returns>Value of the repository</returns>
      public static string GetEnvironmentVariableFromRegistry(string variable, bool throwIfNotFound)
      {
         string value = string.Empty;
         try
         {
            // Disposing the static LocalMachine root key should be harmless.
            using (RegistryKey rootKey = Registry.LocalMachine)
            {
               using (RegistryKey key = rootKey.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\Environment"))
               {
                  // A missing key makes key null, so this line throws NullReferenceException. Like
                  // a missing value, it is swallowed unless throwIfNotFound is set.
                  value = (string)key.GetValue(variable);
                  if (null == value)
                     throw new Exception(@"HKLM\SYSTEM\CurrentControlSet\Control\Session Manager\Environment" + @"\" + variable);
               }
            }
         }
         catch (Exception )
         {
            if (throwIfNotFound)
               throw;
         }

         // Returns null, not empty, when the value is missing and throwIfNotFound is false.
         return value;
      }
      /// <summary>
      /// Get an environment from local machine registry.
      /// </summary>
      /// <param name="variable">The environment variable</param>
      /// <returns>Value of the repository</returns>
      public static string GetEnvironmentVariableFromRegistry(string variable)
      {
         return GetEnvironmentVariableFromRegistry(variable, false);
      }
      /// <summary>
      /// Get an environment variable, if not found locally, we go to registry
      /// </summary>
      /// <param name="variable">The environment variable</param>
      /// <param name="throwIfNotFound">Tell if the function should throw an exception if the variable is not found.</param>
      /// <returns>Value of the variable</returns>
      public static string GetEnvironmentVariable(string variable, bool throwIfNotFound)
      {
         string value = System.Environment.GetEnvironmentVariable(variable);
         // A whitespace-only process value counts as unset, and the machine value from the
         // registry is used.
         if(string.IsNullOrWhiteSpace(value))
         {
            value = Helper.GetEnvironmentVariableFromRegistry(variable, throwIfNotFound);
         }

         return value;
      }
      /// <summary>
      /// Get an environment variable, if not found locally, we go to registry
      /// </summary>
      /// <param name="variable">The environment variable</param>
      /// <returns>Value of the variable</returns>
      public static string GetEnvironmentVariable(string variable)
      {
         return GetEnvironmentVariable(variable, false);
      }

      /// <summary>
      /// Helps to know if we are running in 64 bit mode processus
      /// </summary>
      /// <param name="defaultTo32Bit">if true and  case of inconsistent ref gives a 32bit process</param>
      /// <returns></returns>
      public static bool IsRunningIn64BitMode (bool defaultTo32Bit)
      {
         if (IntPtr.Size == 8)
            return true;
         // Because IntPtr.Size is always 4 or 8 here, the throw below is reached only on some
         // other pointer size.
         if (defaultTo32Bit || IntPtr.Size == 4)
            return false;
         throw new Exception("unable to detect if current process is running in 32 bit or 64 bit mode; unexpected IntrPtr.Size");
      }
      /// <summary>
      /// Get information is current process is running in 64 bit mode, defaults returns true
      /// </summary>
      /// <returns></returns>
      public static bool IsRunningIn64BitMode()
      {
         return IsRunningIn64BitMode(true);
      }
      /// <summary>
      /// Get the exis the process is currently running on
      /// </summary>
      /// <returns>Platform</returns>
      public static Platform GetPlatform()
      {
         SYSTEM_INFO                   systemInfo =new SYSTEM_INFO();
         //see http://msdn.microsoft.com/fr-fr/library/ms724381.aspx
         GetNativeSystemInfo(ref systemInfo);
         switch (systemInfo.wProcessorArchitecture)
         {
            //see for those values : http://msdn.microsoft.com/en-us/library/ee618013.aspx
            case PROCESSOR_ARCHITECTURE_AMD64:        //64 bits windows
               return Platform.X64;
            case PROCESSOR_ARCHITECTURE_INTEL:        //intel equivalent , e.g. 32 bits windows
               return Platform.X86;
            case PROCESSOR_ARCHITECTURE_IA64:         //Itanium (WOW)
               return Platform.IA64;
         }
         return Platform.Unknown;
      }
      /// <summary>
      /// Get the platform used to compile the assembly
      /// </summary>
      /// <param name="assembly">The assembly to get information from.</param>
      /// <param name="defaultValue">Default value is exception occurys, if this one is not null</param>
      /// <returns>The platform</returns>
      public static ProcessorArchitecture GetAssemblyProcessorArchitecture(Assembly assembly=null, ProcessorArchitecture ? defaultValue=null)
      {
         try
         {
            if(null == assembly)
               assembly = Assembly.GetExecutingAssembly();

            // Builds "Name.dll" from the simple name and the file's extension, in the assembly's
            // folder, so it does not depend on the current directory.
            AssemblyName assemblyName = AssemblyName.GetAssemblyName(Path.Combine(Path.GetDirectoryName(assembly.Location), assembly.FullName.Split(',')[0] + Path.GetExtension(assembly.Location)));
            return assemblyName.ProcessorArchitecture;
         }
         catch (Exception)
         {
            // Errors such as file not found are turned into defaultValue only when one is given.
            if (defaultValue.HasValue)
               return defaultValue.Value;
            throw;
         }
      }
   }
}
