/*
 * Declares kernel32 entry points for debug output, the module file path and native system
 * information, along with related constants.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;


namespace ZalviRo.Core.Win32
{

	public static partial class Kernel
	{

		[DllImport("kernel32", EntryPoint = "OutputDebugStringW", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
		public static extern void OutputDebugString(string s);

		/// <summary>
		/// Returns the number of characters copied into lpFilename, with nSize matching the
		/// builder's capacity; a zero hModule asks for the current process's executable.
		/// </summary>
		[DllImport("kernel32.dll", EntryPoint = "GetModuleFileNameW", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
		public static extern int GetModuleFileName(IntPtr hModule, StringBuilder lpFilename, int nSize);




		public static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);





		/// <summary>
		/// The version checks compare dwPlatformId against VER_PLATFORM_WIN32_NT.
		/// </summary>
		public const int VER_PLATFORM_WIN32s = 0;
		public const int VER_PLATFORM_WIN32_WINDOWS = 1;
		public const int VER_PLATFORM_WIN32_NT = 2;

		public struct SYSTEM_INFO
		{
			public UInt16 wProcessorArchitecture;
			public UInt16 wReserved;
			public UInt32 dwPageSize;
			public IntPtr lpMinimumApplicationAddress;
			public IntPtr lpMaximumApplicationAddress;
			public UIntPtr dwActiveProcessorMask;
			public UInt32 dwNumberOfProcessors;
			public UInt32 dwProcessorType;
			public UInt32 dwAllocationGranularity;
			public UInt16 wProcessorLevel;
			public UInt16 wProcessorRevision;
		};

		/// <summary>
		/// Unlike GetSystemInfo, this reports the machine's native architecture even to a 32-bit
		/// process running under WOW64.
		/// </summary>
		[DllImport("kernel32.dll")]
		public static extern void GetNativeSystemInfo(ref SYSTEM_INFO lpSystemInfo);

	}
}
