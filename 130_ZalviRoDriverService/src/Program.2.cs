using System.ServiceProcess;

namespace ZalviRo.Driver.Service
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        static void Main()
        {
            ServiceBase[] ServicesToRun;
            // Runs the single service in this process. Run blocks until the service controller
            // stops it.
            ServicesToRun = new ServiceBase[] { new CnDDALSvc() };
            ServiceBase.Run(ServicesToRun);
        }
    }
}
