/*
 * Starts the data access service by building one CnDDALSvc. It runs the service under the Service
 * Control Manager or, when launched from an interactive session, starts it directly, waits for a
 * key and stops it. Errors from construction, start and stop are caught here and written to the
 * debugger output and the console, while the AppDomain handler reports exceptions that escape on
 * other threads.
 */
using System.ServiceProcess;
using System;
using ZalviRo.Core.Exceptions;

namespace ZalviRo.Driver.Service
{
	static class Program
	{
		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		static void Main()
		{
			try
			{
                AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

                ServiceBase[] ServicesToRun;
                CnDDALSvc zalviroSvc = new CnDDALSvc();
				ServicesToRun = new ServiceBase[] 
			    { 
                    zalviroSvc
			    };
                // UserInteractive is true when launched from a console and false when run as a
                // service.
                if (Environment.UserInteractive)
                {
                    zalviroSvc.StartInteractive();
                    Console.WriteLine("Press any key to stop the service...");
                    Console.ReadKey();
                    zalviroSvc.StopInteractive();
                }
                else
                {
				    ServiceBase.Run(ServicesToRun);
                }
			}
			catch (Exception e)
			{
				string message = e.GetMessage(true);
				ZalviRo.Core.Win32.Kernel.OutputDebugString(message);
				Console.WriteLine(message);
			}
		}

        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception. The else branch reports its type and
            // ToString, and a failure inside ToString is caught so the handler itself does not
            // throw.
            if (e.ExceptionObject != null && e.ExceptionObject is Exception)
            {
                ZalviRo.Core.Win32.Kernel.OutputDebugString((e.ExceptionObject as Exception).GetMessage(true, 5, true, false));
            }
            else
            {
                try
                {
                    ZalviRo.Core.Win32.Kernel.OutputDebugString(
                        "Got an unhandled exception of type " + (e.ExceptionObject == null ? "(null)" : e.ExceptionObject.GetType().ToString()) + Environment.NewLine +
                        (e.ExceptionObject == null ? String.Empty : "e.ExceptionObject to string " + e.ExceptionObject.ToString()));
                }
                catch (Exception ex)
                {
                    ZalviRo.Core.Win32.Kernel.OutputDebugString(ex.GetMessage(true) + Environment.NewLine + "Can't display information about e.ExceptionObject.");
                }
            }
        }
    }
}
