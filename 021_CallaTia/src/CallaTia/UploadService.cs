/*
 * Hosts the upload contract as a Windows service. On start it reads the executable's
 * configuration. For each BQServiceConfiguration section it builds an InstanceProvider and a
 * ServiceHost on a named pipe, or on TCP when the NetTcpAddress app setting is non-empty. It then
 * sets timeouts, fault detail and authorization through UploadServiceAuthManager, and opens the
 * host. Every host and provider pair is kept in Servers so that stop can dispose the providers and
 * then close the hosts. Start and Stop expose the protected handlers for the interactive run in
 * Program.
 */
using System;
using System.Diagnostics;
using System.ServiceProcess;
using ZalviRo.WCF;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using ZalviRo.WCF.Authorization;
using System.ServiceModel.Description;
using System.Security.Permissions;
using System.Configuration;
using ZalviRo.Google.BigQuery.Client.Upload.WCF;
using ZenreBex;
using ServiceHost = ZalviRo.WCF.Provider.ServiceHost;

namespace CallaTia
{
    public class UploadService : ServiceBase
    {
        /// <summary>
        /// Null until OnStart runs and again after OnStop; while it is non-null, a further OnStart
        /// returns at once.
        /// </summary>
        ServiceHostAndInstanceProviderList Servers;
        private System.ComponentModel.IContainer components = null;

        public UploadService()
        {
            InitializeComponent();
        }

        protected override void OnStart(string[] args)
        {
            if (Servers != null) // start already called
                return;
            try
            {
                // Servers is assigned before any host opens, so if startup throws it stays
                // non-null and later OnStart calls return early until OnStop resets it.
                this.Servers = new ServiceHostAndInstanceProviderList();
                // ConfigurationUserLevel.None reads the executable's own .config file, not a
                // per-user file.
                Configuration config = ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);//normal user.config is in the user directory
                ConfigurationSectionCollection c = config.Sections;
                foreach (var item in c)
                {
                    // The match is on the exact type, so subclasses are skipped; each matching
                    // section gets its own host.
                    if (item.GetType() == typeof(BQServiceConfiguration))
                    {
                        #region PrepareServiceHost
                        BQServiceConfiguration cfg = item as BQServiceConfiguration;

                        InstanceProvider provider = null;
                        // appSettings NetTcpAddress (e.g. net.tcp://127.0.0.1:23456) picks net.tcp: Mono can't host net.pipe
                        string tcpAddress = ConfigurationManager.AppSettings["NetTcpAddress"];
                        // A non-empty NetTcpAddress switches every host in this loop to TCP.
                        Boolean doingtcp = !String.IsNullOrEmpty(tcpAddress);
                        BQServiceProviderParameters parameters = BQServiceProviderParameters.FromAppSettings(cfg); 
                        provider = new InstanceProvider(parameters);

                        ServiceHost serviceHost = new ServiceHost(provider, typeof(DummyUploadService), new System.Uri("net.pipe://localhost/CallaTia" + (String.IsNullOrEmpty(parameters.PipeString) ? String.Empty : '_' + parameters.PipeString)));
                        if (doingtcp) serviceHost = new ServiceHost(provider, typeof(DummyUploadService), new System.Uri(tcpAddress));

                        ServiceHostAndInstanceProvider shandprovider = new ServiceHostAndInstanceProvider() { ServiceHost = serviceHost, InstanceProvider = provider };
                        this.Servers.Add(shandprovider);
                        
                        // b is dynamic so one variable can hold either binding, and
                        // MaxReceivedMessageSize, which Binding itself lacks, resolves at runtime.
                        // namedPipeBinding always refers to the pipe binding, so the Transport
                        // mode set below affects only that object; the TCP binding is built with
                        // SecurityMode.None.
                        dynamic b = new NetNamedPipeBinding();
                        NetNamedPipeBinding namedPipeBinding = b;
                        if (doingtcp) b = new NetTcpBinding(SecurityMode.None);
                        Binding namedbinding = b;
                        // Receive and send timeouts are each 3 minutes 30 seconds.
                        namedbinding.ReceiveTimeout = new TimeSpan(0,3,30);
                        namedbinding.SendTimeout = new TimeSpan(0,3,30);
                        // Raises the accepted message size to 2,147,483,647 bytes.
                        b.MaxReceivedMessageSize = Int32.MaxValue;
                        namedPipeBinding.Security.Mode = NetNamedPipeSecurityMode.Transport;


                        // Find returns null when a behavior is absent, so this line and the
                        // authorization lookup depend on the host's description already containing
                        // both behaviors.
                        serviceHost.Description.Behaviors.Find<ServiceDebugBehavior>().IncludeExceptionDetailInFaults = true;

                        ServiceAuthorizationBehavior serviceAuthorizationBehavior = serviceHost.Description.Behaviors.Find<ServiceAuthorizationBehavior>();
                        UploadServiceAuthManager uploadServiceAuthManager = new UploadServiceAuthManager();

                        serviceAuthorizationBehavior.ServiceAuthorizationManager = uploadServiceAuthManager;

                        //To use "WindowsClaimSet" we need "ServiceAuthorizationManager" custom by inheriting ZalviRo.WCF.Authorization.AuthorizationManager
                        serviceAuthorizationBehavior.PrincipalPermissionMode = PrincipalPermissionMode.UseWindowsGroups;

                        // An empty relative address puts the endpoint at the host's base URI,
                        // using whichever binding b holds.
                        serviceHost.AddServiceEndpoint(typeof(IUploadService), b, String.Empty);
                        #endregion
                        #region OpenHost
                        // Hosts are opened one section at a time, so earlier ones are already
                        // listening if a later section throws; they remain in Servers for OnStop.
                        serviceHost.Open();

            #endregion

                    }
                }
       }
            catch (Exception e)
            {
                // The error is traced under category "SAService" and then rethrown, so the start
                // fails.
                Trace.WriteLine("Error when starting service:\n" + e.Message, "SAService");
                 throw e;
            }

        }

 
        protected override void OnStop()
        {
            // Providers are disposed before hosts are closed. Each phase swallows its own errors
            // so the other still runs, and Servers is always reset so a new start can proceed.
            if (Servers != null)
            {
                try
                {
                    this.Servers.DisposeInstanceProviders();
                }
                catch (Exception)
                {
                }
                try
                {
                    this.Servers.CloseServiceHosts();
                }
                catch (Exception)
                {
                }
                Servers = null;
            }
            

        }

        /// <summary>
        /// Export OnStart and OnStop for debugging purposes
        /// </summary>
        /// <param name="args"></param>
        public void Start(string[] args)
        {
            // OnStart does not read args, so Program can pass null.
            this.OnStart(args);
        }


        public void Stop()
        {
            this.OnStop();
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
            components = new System.ComponentModel.Container();
            this.ServiceName = "ZalviRo Bigquery Upload Service";
        }
    }
}
