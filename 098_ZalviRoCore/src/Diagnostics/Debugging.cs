/*
 * Posts a message to debug output and polls each second, with no timeout, until a debugger
 * attaches; or breaks into an attached debugger, otherwise requests a launch.
 */
using System.Diagnostics;
using System.Threading;
using ZalviRo.Core.Win32;

namespace ZalviRo.Core.Diagnostics
{
	public class Debugging
	{

		public static void WaitForDebugger(string msg="Waiting for debugger to be attached")
		{
			Kernel.OutputDebugString(msg);
			while (Debugger.IsAttached == false)
				Thread.Sleep(1000);
		}

		public static void BreakInCode()
		{
		    if (System.Diagnostics.Debugger.IsAttached)
		    {
		        System.Diagnostics.Debugger.Break();
		    }
		    else
		    {
		        System.Diagnostics.Debugger.Launch();
		    }
		}
	}
}
