/*
 * Runs a Windows service that, when constructed, points two connection strings in the executable's
 * configuration file at a server built from repository parameters, and when started hosts one
 * service object over named pipes. OnStart adds one endpoint per contract and attaches an
 * authentication behavior to each endpoint right after adding it. OnStart and OnStop share
 * _stopRequest as a started flag: OnStart returns early while it is set, and OnStop clears it. A
 * fault type for authentication errors is declared alongside.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceProcess;
using System.Threading;
using ZalviRo.Driver.WCF;
using ZalviRo.Driver.WCF.MenuBuilder;
using ZalviRo.Configuration;
using ZalviRo.Configuration.Repositories;
using System.Configuration;

namespace ZalviRo.Driver.Service
{
    public class CnDDALSvc : ServiceBase
    {
        /// <summary>
        /// Non-null only between OnStart and OnStop; OnStart treats it as "already running".
        /// </summary>
        private ManualResetEvent _stopRequest;
        public ServiceHost zalviroDALServiceHost = null;
        private IContainer components;
        private EventLog eventLogSvc;

        public CnDDALSvc()
        {
            InitializeComponent();
            eventLogSvc = new System.Diagnostics.EventLog();
            if (!System.Diagnostics.EventLog.SourceExists("ZalviRoDriverSvc"))
            {
                System.Diagnostics.EventLog.CreateEventSource(
                    "ZalviRoDriverSvc", "Application");
            }
            eventLogSvc.Source = "ZalviRoDriverSvc";
            eventLogSvc.Log = "Application";

            Repositories repo = new Repositories();

            IRepositoryParameters parms = repo.GetCnDBAIConnectParameters();

            // Construct server
            string server;
            // Builds a SQL Server data source such as "db01,1433\SQL" from Server "db01", TCPPort
            // 1433 and Instance "SQL"; with a blank server, port 0 and no instance it stays ".".
            if (!string.IsNullOrWhiteSpace(parms.Server))
                server = parms.Server.Trim();
            else
                server = ".";

            if (parms.TCPPort != 0)
                server = server + "," + parms.TCPPort.ToString();
            if (!string.IsNullOrWhiteSpace(parms.Instance))
                server = server + @"\" + parms.Instance;

            var configurationFile = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
            // Expects an entry with this name in the configuration file, since its
            // ConnectionString is rewritten below.
            var connectionString = configurationFile.ConnectionStrings.ConnectionStrings["CnDBAIEntities"];
            
            // Matches the data source from its key up to the first semicolon, so only that part is
            // replaced; the match is case-sensitive, so other spellings of the key are left as
            // they are.
            string regexSeachTerm = "connection string=\"data source=[^;]*;";
            string replaceTerm = string.Format("connection string=\"data source={0};", server);
          
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(regexSeachTerm);
            connectionString.ConnectionString = r.Replace(connectionString.ConnectionString, replaceTerm);

            // The second entry is rewritten the same way, so both point at the same server.
            connectionString = configurationFile.ConnectionStrings.ConnectionStrings["CnDBAIEntitiesInsertIdentity"];
            replaceTerm = string.Format("connection string=\"data source={0};", server);
            connectionString.ConnectionString = r.Replace(connectionString.ConnectionString, replaceTerm);
            
                // Writes the changes back to the configuration file on disk.
                configurationFile.Save(System.Configuration.ConfigurationSaveMode.Modified, true);
            // Drops the cached section so later reads in this process see the rewritten strings.
            ConfigurationManager.RefreshSection("connectionStrings");

        }

        private NetNamedPipeBinding GetNewNetNamedPipeBinding()
        {
            NetNamedPipeBinding binding = new NetNamedPipeBinding();
            // Raises the received message size limit from its small default so large replies and
            // uploads are not rejected.
            binding.MaxReceivedMessageSize = Int32.MaxValue;
            return binding;
        }
        protected override void OnStart(string[] args)
        {
            try
            {
                if (_stopRequest != null)
                    return;
                _stopRequest = new ManualResetEvent(false);

                // Closes any host still left from an earlier start before a new one replaces it.
                if (zalviroDALServiceHost != null)
                    zalviroDALServiceHost.Close();
                var mangementService = new UserManagementService();

                this.zalviroDALServiceHost = new ServiceHost(
                    mangementService,
                    new Uri("net.pipe://localhost/ZalviRoDriverService"));

                // Tracks the index of the endpoint just added; this holds only if the description
                // had no endpoints before these calls and each call appends at the end.
                int n = 0;

                zalviroDALServiceHost.AddServiceEndpoint(typeof(ZalviRo.Driver.WCF.Secure.ICompanies),
                    GetNewNetNamedPipeBinding(), "Secure/Companies");
                zalviroDALServiceHost.Description.Endpoints[n++].Behaviors.Add(new ZalviRoAuthentBehavior());

                zalviroDALServiceHost.AddServiceEndpoint(typeof(ZalviRo.Driver.WCF.Secure.IGroups),
                    GetNewNetNamedPipeBinding(), "Secure/Groups");
                zalviroDALServiceHost.Description.Endpoints[n++].Behaviors.Add(new ZalviRoAuthentBehavior());

                zalviroDALServiceHost.AddServiceEndpoint(typeof(ZalviRo.Driver.WCF.Secure.IUsers),
                    GetNewNetNamedPipeBinding(), "Secure/Users");
                zalviroDALServiceHost.Description.Endpoints[n++].Behaviors.Add(new ZalviRoAuthentBehavior());

                zalviroDALServiceHost.AddServiceEndpoint(typeof(ZalviRo.Driver.WCF.Secure.IUsersGroups),
                    GetNewNetNamedPipeBinding(), "Secure/UsersGroups");
                zalviroDALServiceHost.Description.Endpoints[n++].Behaviors.Add(new ZalviRoAuthentBehavior());

                zalviroDALServiceHost.AddServiceEndpoint(typeof(ZalviRo.Driver.WCF.Secure.IDDIs),
                    GetNewNetNamedPipeBinding(), "Secure/DDIs");
                zalviroDALServiceHost.Description.Endpoints[n++].Behaviors.Add(new ZalviRoAuthentBehavior());

                zalviroDALServiceHost.AddServiceEndpoint(typeof(ZalviRo.Driver.WCF.Secure.IMenus),
                    GetNewNetNamedPipeBinding(), "Secure/Menus");
                zalviroDALServiceHost.Description.Endpoints[n++].Behaviors.Add(new ZalviRoAuthentBehavior());

                zalviroDALServiceHost.AddServiceEndpoint(typeof(ZalviRo.Driver.WCF.Secure.IProperties),
                    GetNewNetNamedPipeBinding(), "Secure/Properties");
                zalviroDALServiceHost.Description.Endpoints[n++].Behaviors.Add(new ZalviRoAuthentBehavior());

                zalviroDALServiceHost.AddServiceEndpoint(typeof(ZalviRo.Driver.WCF.Secure.IRights),
                    GetNewNetNamedPipeBinding(), "Secure/Rights");
                zalviroDALServiceHost.Description.Endpoints[n++].Behaviors.Add(new ZalviRoAuthentBehavior());

                // This contract sits at the base "Secure" path itself, beside the Secure/...
                // sub-paths.
                zalviroDALServiceHost.AddServiceEndpoint(typeof(ZalviRo.Driver.WCF.Secure.ISecure),
                    GetNewNetNamedPipeBinding(), "Secure");
                zalviroDALServiceHost.Description.Endpoints[n++].Behaviors.Add(new ZalviRoAuthentBehavior());

                zalviroDALServiceHost.AddServiceEndpoint(typeof(ZalviRo.Driver.WCF.Secure.IRSSFeeds),
                    GetNewNetNamedPipeBinding(), "Secure/RSSFeeds");
                zalviroDALServiceHost.Description.Endpoints[n++].Behaviors.Add(new ZalviRoAuthentBehavior());

                zalviroDALServiceHost.AddServiceEndpoint(typeof(ZalviRo.Driver.WCF.Secure.IHomePage),
                    GetNewNetNamedPipeBinding(), "Secure/Homepages");
                zalviroDALServiceHost.Description.Endpoints[n++].Behaviors.Add(new ZalviRoAuthentBehavior());

                // Not under the Secure path, yet it gets the same authentication behavior.
                zalviroDALServiceHost.AddServiceEndpoint(typeof(ZalviRo.Driver.WCF.IFileManager),
                   GetNewNetNamedPipeBinding(), "FileManagement");
                zalviroDALServiceHost.Description.Endpoints[n++].Behaviors.Add(new ZalviRoAuthentBehavior());

                zalviroDALServiceHost.AddServiceEndpoint(typeof(ZalviRo.Driver.WCF.MenuBuilder.IMenuBuilderManager),
                  GetNewNetNamedPipeBinding(), "MenuBuilderManagement");
                zalviroDALServiceHost.Description.Endpoints[n++].Behaviors.Add(new ZalviRoAuthentBehavior());

                // Endpoints and behaviors must all be in place before this, as the description
                // cannot change once the host is open.
                zalviroDALServiceHost.Open();
            }
            catch (System.Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Error when starting service:\n" + ex.Message, "ZalviRoDriverSvc");
                // Rethrowing makes the service controller see the start as failed after the
                // message is traced.
                throw ex;
            }
        }

        protected override void OnStop()
        {
            // Signals and releases the event, then nulls it so a later OnStart can proceed.
            _stopRequest.Set();
            _stopRequest.Close();
            _stopRequest = null;
            if (zalviroDALServiceHost != null)
            {
                zalviroDALServiceHost.Close();
                zalviroDALServiceHost = null;
            }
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
            this.eventLogSvc = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(this.eventLogSvc)).BeginInit();
            // 
            // CnDDALSvc
            // 
            this.ServiceName = "CnDDALSvc";
            ((System.ComponentModel.ISupportInitialize)(this.eventLogSvc)).EndInit();

        }   // InitializeComponent

    }   // class CnDDALSvc
}

namespace ZalviRo.Driver.Service
{
    /// <summary>
    /// Builds a fault whose reason text is tagged with the current UI culture and whose code is a
    /// sender fault in the service's header namespace, marking the caller's request as the cause.
    /// </summary>
    internal class RequestZalviRoAuthentFault : FaultException
    {
        public RequestZalviRoAuthentFault(string validationErrorDetail)
           : base(
               new FaultReason(
                   new FaultReasonText(validationErrorDetail,
                                       System.Threading.Thread.CurrentThread.
                                           CurrentUICulture)),
               FaultCode.CreateSenderFaultCode("ZalviRoAuthenticationFault", "zalviro.dal.service"))
        {
        }
    }
}
