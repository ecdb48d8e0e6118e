/*
 * Runs the upload service either interactively or under the Windows service controller.
 * Interactively it starts the service in-process, waits on a message box until the user dismisses
 * it, then stops it; otherwise it hands a new UploadService to ServiceBase.Run.
 */
using System;
using System.ServiceProcess;
using System.Configuration.Install;
using System.ServiceModel;
using CallaTia;

namespace CallaTia
{
    static class Program
    {
        static void Main()
        {
            UploadService service = new UploadService();
            if (Environment.UserInteractive)
            {
                // Start and Stop errors are only printed, so the message box appears even when
                // startup failed.
                try
                {
                    service.Start(null);
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
                System.Windows.Forms.MessageBox.Show("ZalviRo Bigquery Upload Service running... (ok to stop)");
                try
                {
                    service.Stop();
                }
                catch (Exception e)
                {
                    Console.WriteLine(e.Message);
                }
            }
            else
            {
                    ServiceBase.Run(new ServiceBase[] { new UploadService() });
            }
        }

    }
}
