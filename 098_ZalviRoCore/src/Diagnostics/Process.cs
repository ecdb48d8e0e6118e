/*
 * Static helpers that get the running executable's full path from GetModuleFileName and split out
 * its file name or directory.
 */
using System.Diagnostics;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Text;
using ZalviRo.Core.Win32;

namespace ZalviRo.Core.Diagnostics
{
	public class Process : System.Diagnostics.Process
	{
		public static string GetCurrentProcessExecutableFileName()
		{
			return Path.GetFileName(GetCurrentProcessExecutableFilePath());
		}

		public static string GetCurrentProcessDirectoryName()
		{
			return Path.GetDirectoryName(GetCurrentProcessExecutableFilePath());
		}

		public static string GetCurrentProcessExecutableFilePath()
		{
			// A zero module handle selects the running executable; the size passed is 1000, so
			// longer paths come back truncated.
			var path = new StringBuilder(1024);
			// http://www.pinvoke.net/default.aspx/kernel32.GetModuleFileName
			Kernel.GetModuleFileName(System.IntPtr.Zero, path, 1000); // version for managed executables
			return path.ToString();
		}
	}
}
