/*
 * Holds the product-type constants and the OSVERSIONINFOEX layout, sequential with Unicode
 * strings, that RtlGetVersion fills.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZalviRo.Core.Win32
{
	public static partial class Kernel
	{
		public const byte VER_NT_WORKSTATION = 1;
		public const byte VER_NT_DOMAIN_CONTROLLER = 2;
		public const byte VER_NT_SERVER = 3;


		[StructLayout(LayoutKind.Sequential, CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
		public struct OSVERSIONINFOEX
		{
			public int dwOSVersionInfoSize;
			public int dwMajorVersion;
			public int dwMinorVersion;
			public int dwBuildNumber;
			public int dwPlatformId;
			/// <summary>
			/// ByValTStr with the Unicode charset lays out 128 UTF-16 characters inline, 256 bytes,
			/// which are marshalled back as a string cut at the first null.
			/// </summary>
			[MarshalAs(UnmanagedType.ByValTStr, SizeConst = 128)]
			public string szCSDVersion;
			public UInt16 wServicePackMajor;
			public UInt16 wServicePackMinor;
			public UInt16 wSuiteMask;
			public byte wProductType;
			public byte wReserved;
		}

	}
}
