/*
 * Declares Win32 calls for .ini profile files, keyboard state and the OS version, and classifies a
 * version record by its major, minor and build numbers and its product type. GetVersion fills the
 * record through ntdll's RtlGetVersion, and each Is* check takes that record as its input.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace ZalviRo.Core.Win32
{
	public static partial class Kernel
	{

		#region .ini files

		/// <summary>
		/// A null key removes the whole section, and a null value removes only the key.
		/// </summary>
		[DllImport("kernel32", EntryPoint = "WritePrivateProfileStringW", CharSet = System.Runtime.InteropServices.CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, SetLastError=true)]
		public static extern long WritePrivateProfileString(string section, string key, string val, string filePath);

		/// <summary>
		/// Copies the value, or def when the key is missing, into retVal for at most size
		/// characters including the terminator, and returns the count copied without it; retVal
		/// needs a capacity of at least size.
		/// </summary>
		[DllImport("kernel32", EntryPoint = "GetPrivateProfileStringW", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
		public static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

		[DllImport("kernel32", EntryPoint = "GetPrivateProfileIntW", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
		public static extern int GetPrivateProfileInt(
	  string section, // Points to a null-terminated string that specifies the section containing the key
	  string key,	// Points to a null-terminated string that specifies the key whose value is to be retrieved
	  int def,	// Specifies the default value to return if the key name cannot be found in the initialization file.
	  string filePath		// Points to a null-terminated string that names the initialization file. 
		);


		/// <summary>
		/// The unmanaged buffer receives key=value lines, each null-terminated, with an extra null
		/// at the end; nSize counts characters, so the buffer needs twice that many bytes.
		/// </summary>
		[DllImport("kernel32", EntryPoint = "GetPrivateProfileSectionW", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
		public static extern int GetPrivateProfileSection(
	  string section,				 
	  IntPtr lpReturnedString,			
	  int nSize,						
	  string lpFileName					
		);

		[DllImport("kernel32", EntryPoint = "GetPrivateProfileSectionNamesW", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
		public static extern int GetPrivateProfileSectionNames(
	  IntPtr lpszReturnBuffer,	
	  int nSize,	
	  string lpFileName			
		);

		[DllImport("kernel32", EntryPoint = "WritePrivateProfileSectionW", CharSet = CharSet.Unicode, ExactSpelling = true, CallingConvention = CallingConvention.StdCall, SetLastError = true)]
		public static extern int WritePrivateProfileSection(
	  string section,
	  string lpString,
	  string lpFileName
		);

		#endregion

		[DllImport("user32")]
		public static extern short GetKeyState(int vKey);


		/// <summary>
		/// Returns an NTSTATUS that is zero on success; unlike GetVersionEx, its result is not
		/// altered by application compatibility manifests.
		/// </summary>
		[DllImport("ntdll.dll", SetLastError = true)]
		private static extern int RtlGetVersion(ref OSVERSIONINFOEX versionInfo);

		// https://technet.microsoft.com/en-us/library/ff559565.aspx
		// https://msdn.microsoft.com/en-us/library/windows/desktop/ms724833%28v=vs.85%29.aspx?f=255&MSPPError=-2147217396
		public static OSVERSIONINFOEX GetVersion()
		{
			// The struct size must be set before the call: 5 ints, 128 inline UTF-16 characters, 3
			// UInt16 and 2 bytes give Marshal.SizeOf 20 + 256 + 6 + 2 = 284.
			OSVERSIONINFOEX osVersion = new OSVERSIONINFOEX() { dwOSVersionInfoSize = Marshal.SizeOf(typeof(OSVERSIONINFOEX)) };
			int st = RtlGetVersion(ref osVersion);
			if (st != 0)
			{
				throw new Exception("RtlGetVersion() failed with error " + st.ToString());
			}
			return osVersion;
		}

		/// <summary>
		/// &amp;&amp; binds tighter than ||, so version 6.1 or 6.3 passes on its minor number, 10.0
		/// passes on its major number, and 6.0 fails.
		/// </summary>
		public static bool IsWin7OrGreater(OSVERSIONINFOEX osVersion)
		{
			// https://msdn.microsoft.com/en-us/library/windows/desktop/ms724833(v=vs.85).aspx?f=255&MSPPError=-2147217396
			return (VER_NT_WORKSTATION == osVersion.wProductType) &&
					(VER_PLATFORM_WIN32_NT == osVersion.dwPlatformId) &&
					((6 == osVersion.dwMajorVersion) && (1 <= osVersion.dwMinorVersion) || (6 < osVersion.dwMajorVersion));
		}

		public static bool IsWin10OrGreater(OSVERSIONINFOEX osVersion)
		{
			// https://msdn.microsoft.com/en-us/library/windows/desktop/ms724833(v=vs.85).aspx?f=255&MSPPError=-2147217396
			return (VER_NT_WORKSTATION == osVersion.wProductType) &&
					(VER_PLATFORM_WIN32_NT == osVersion.dwPlatformId) &&
					((10 == osVersion.dwMajorVersion) || (10 < osVersion.dwMajorVersion));
		}

		/// <summary>
		/// Any product type other than workstation passes here, which includes domain controller
		/// and server.
		/// </summary>
		public static bool IsWinServer2008R2OrGreater(OSVERSIONINFOEX osVersion)
		{
			// https://msdn.microsoft.com/en-us/library/windows/desktop/ms724833(v=vs.85).aspx?f=255&MSPPError=-2147217396
			return (VER_NT_WORKSTATION != osVersion.wProductType) &&
					(VER_PLATFORM_WIN32_NT == osVersion.dwPlatformId) &&
					((6 == osVersion.dwMajorVersion) && (1 <= osVersion.dwMinorVersion) || (6 < osVersion.dwMajorVersion));
		}
		/// <summary>
		/// The build number is checked only for major version 10; any higher major version passes
		/// whatever its build.
		/// </summary>
		public static bool IsWinServer2019OrGreater(OSVERSIONINFOEX osVersion)
		{
			// https://msdn.microsoft.com/en-us/library/windows/desktop/ms724833(v=vs.85).aspx?f=255&MSPPError=-2147217396
			return (VER_NT_WORKSTATION != osVersion.wProductType) &&
					(VER_PLATFORM_WIN32_NT == osVersion.dwPlatformId) &&
					((10 == osVersion.dwMajorVersion) && (17763 <= osVersion.dwBuildNumber) || (10 < osVersion.dwMajorVersion));
		}
	}
}
