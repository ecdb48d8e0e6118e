/*
 * Registers the service with the installer: it runs under the NetworkService account and starts
 * automatically, under the same name that UploadService sets at runtime. GetServiceName builds a
 * temporary installer only to read back that configured name.
 */
using System.Configuration.Install;
using System.ServiceProcess;
using System.Configuration;

namespace CallaTia
{
    [System.ComponentModel.RunInstaller(true)]
    public class ProjectInstaller : System.Configuration.Install.Installer
    {
        private System.ComponentModel.IContainer components = null;
        private System.ServiceProcess.ServiceProcessInstaller serviceProcessInstaller1;
        private System.ServiceProcess.ServiceInstaller serviceInstaller1;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        private void InitializeComponent()
        {
            // 
            // serviceProcessInstaller1
            // 
            this.serviceProcessInstaller1 = new System.ServiceProcess.ServiceProcessInstaller();

            this.serviceProcessInstaller1.Account = System.ServiceProcess.ServiceAccount.NetworkService;
            this.serviceProcessInstaller1.Password = null;
            this.serviceProcessInstaller1.Username = null;

            // 
            // serviceInstaller1
            // 
            this.serviceInstaller1 = new System.ServiceProcess.ServiceInstaller();

            this.serviceInstaller1.Description = "ZalviRo Bigquery Upload Service";
            this.serviceInstaller1.ServiceName = "ZalviRo Bigquery Upload Service";
            this.serviceInstaller1.StartType = System.ServiceProcess.ServiceStartMode.Automatic;

            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.serviceProcessInstaller1,
            this.serviceInstaller1});
        }

        static public string GetServiceName()
        {
            // Get the service name from the Installer
            ProjectInstaller tempPi = new ProjectInstaller();
            // Creating the instance runs InitializeComponent, which is where serviceInstaller1 and
            // its name are set.
            return tempPi.serviceInstaller1.ServiceName;
        }
    }
}
