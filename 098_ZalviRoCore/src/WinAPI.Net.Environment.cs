/*
 * Reports whether the current process runs as 64-bit, judged from pointer size, and the machine's
 * native processor architecture, read through GetNativeSystemInfo.
 */
using System;
using ZalviRo.Core;
using ZalviRo.Core.Win32;

namespace ZalviRo.Core
{
	public static class Environment
	{
		public enum Platform
		{
			X86 = 0,
			X64 = 1,
			IA64 = 2,
			Unknown = 3
		}

		/// <summary>
		/// These values match the Win32 PROCESSOR_ARCHITECTURE constants found in SYSTEM_INFO.
		/// </summary>
		public const ushort PROCESSOR_ARCHITECTURE_INTEL = 0;
		public const ushort PROCESSOR_ARCHITECTURE_IA64 = 6;
		public const ushort PROCESSOR_ARCHITECTURE_AMD64 = 9;
		public const ushort PROCESSOR_ARCHITECTURE_UNKNOWN = 0xffff;

        public static bool IsRunningIn64BitMode( bool defaultTo32Bit) {
            if( IntPtr.Size == 8) return true;
            // Any pointer size other than 4 or 8 throws unless defaultTo32Bit is set; the
            // parameterless overload sets it, so that overload never throws.
            if( defaultTo32Bit || IntPtr.Size == 4) return false;
            throw new Exception( "unable to detect if current process is running in 32 bit or 64 bit mode; unexpected IntrPtr.Size");
        }
        public static bool IsRunningIn64BitMode() { return IsRunningIn64BitMode( true); }

		public static Platform GetPlatform()
		{
			Kernel.SYSTEM_INFO info = new Kernel.SYSTEM_INFO();
			// The native call reports the hardware architecture even to a 32-bit process under
			// WOW64, so such a process still gets X64.
			Kernel.GetNativeSystemInfo(ref info);

			switch (info.wProcessorArchitecture)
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
	}
}
