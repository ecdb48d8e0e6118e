/*
 * Registers the service with the install tool: the process runs as LocalSystem and the service is
 * named ZalviRoDriverSvc and starts automatically.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace ZalviRo.Driver.Service
{
    [RunInstaller(true)]
    public class ProjectInstaller : Installer 
    {
        private IContainer components;
        private System.ServiceProcess.ServiceProcessInstaller ZalviRoSecureSvcProcessInstaller;
        private System.ServiceProcess.ServiceInstaller ZalviRoSecureSvcInstaller;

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
            this.ZalviRoSecureSvcProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.ZalviRoSecureSvcInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // ZalviRoSecureSvcProcessInstaller
            // 
            this.ZalviRoSecureSvcProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.ZalviRoSecureSvcProcessInstaller.Password = null;
            this.ZalviRoSecureSvcProcessInstaller.Username = null;
            // 
            // ZalviRoSecureSvcInstaller
            // 
            this.ZalviRoSecureSvcInstaller.Description = "Contoso Data Access Driver Service";
            this.ZalviRoSecureSvcInstaller.DisplayName = "Contoso Data Access Driver";
            this.ZalviRoSecureSvcInstaller.ServiceName = "ZalviRoDriverSvc";
            this.ZalviRoSecureSvcInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.ZalviRoSecureSvcProcessInstaller,
            this.ZalviRoSecureSvcInstaller});
            
        }
    }    // class ProjectInstaller
}
