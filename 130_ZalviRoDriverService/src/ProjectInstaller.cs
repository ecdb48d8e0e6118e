/*
 * Registers the service for the installer tools, which find this class through RunInstaller(true).
 * It installs ZalviRoDriverSvc to start automatically under LocalSystem, and that service name
 * matches the event log source that CnDDALSvc's constructor uses.
 */
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace ZalviRo.Driver.Service
{
    /// <summary>
    /// Represents the installer for the data access driver service.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if ((disposing) && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// The process installer sets the account for the whole process, and the service installer
        /// sets the name, display text and start mode. Both are added to Installers so they run
        /// together.
        /// </summary>
        private System.ServiceProcess.ServiceProcessInstaller ZalviRoSecureSvcProcessInstaller;
        private System.ServiceProcess.ServiceInstaller ZalviRoSecureSvcInstaller;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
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
            this.ZalviRoSecureSvcInstaller.Description = "Brightfold Data Access Driver Service";
            this.ZalviRoSecureSvcInstaller.DisplayName = "Brightfold Data Access Driver";
            this.ZalviRoSecureSvcInstaller.ServiceName = "ZalviRoDriverSvc";
            this.ZalviRoSecureSvcInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;

            this.Installers.AddRange(new System.Configuration.Install.Installer[] 
            {
                this.ZalviRoSecureSvcProcessInstaller, 
                this.ZalviRoSecureSvcInstaller
            });
        }
        #endregion
    }
}
