/*
 * Runs a Windows service that points two connection strings in its own exe configuration at the
 * configured database server, then hosts one WCF ServiceHost on a loopback net.tcp port with
 * sixteen endpoints, all backed by a single UserManagementService object. The constructor rewrites
 * and saves the configuration before any start. OnStart picks the port, builds the endpoints,
 * attaches ZalviRoAuthentBehavior to each one, opens the host and publishes the port, and OnStop
 * undoes those steps. ZalviRoAuthentBehavior wires up two message inspectors. The client inspector
 * sends dvuser and cnxid headers, and the dispatch inspector reads them, falls back to the
 * caller's Windows name, and exposes user and cnxid as outgoing headers of the current operation.
 */
using System;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.ServiceProcess;
using System.Threading;
using ZalviRo.Core.Exceptions;
using ZalviRo.Driver.WCF;
using ZalviRo.Configuration.Repositories;
using System.Configuration;

namespace ZalviRo.Driver.Service
{
    /// <summary>
    /// The same object is either handed to ServiceBase.Run or driven directly through
    /// StartInteractive and StopInteractive.
    /// </summary>
    public class CnDDALSvc : ServiceBase
    {
        /// <summary>
        /// Runs once per process, before OnStart. Any exception here, such as a missing connection
        /// string entry that leaves settings null, reaches the caller, because the outer catch only
        /// rethrows.
        /// </summary>
        public CnDDALSvc()
        {
            try
            {
                InitializeComponent();

                this.eventLogSvc = new EventLog();
                // The event source is created only when it is absent, so later runs just attach to
                // it.
                if (!EventLog.SourceExists("ZalviRoDriverSvc"))
                {
                    EventLog.CreateEventSource("ZalviRoDriverSvc", "Application");
                }
                this.eventLogSvc.Source = "ZalviRoDriverSvc";
                this.eventLogSvc.Log = "Application";

                Repositories repositories = new Repositories();
                IRepositoryParameters paramAnalytics = repositories.GetCnDBAIConnectParameters();
                string instanceName;
                // Builds the data source text. For example, Server " db01 ", TCPPort 1433 and
                // Instance "SQL" give "db01", then "db01,1433", then "db01,1433\SQL". An empty
                // Server, a port of 0 and an empty Instance leave just ".". Instance is not
                // trimmed.
                if(!string.IsNullOrWhiteSpace(paramAnalytics.Server))
                {
                    instanceName = paramAnalytics.Server.Trim();
                }
                else
                {
                    instanceName = ".";
                }
                
                if (paramAnalytics.TCPPort != 0)
                {
                    instanceName = instanceName + "," + paramAnalytics.TCPPort.ToString();
                }
                if (!string.IsNullOrWhiteSpace(paramAnalytics.Instance))
                {
                    instanceName = instanceName + "\\" + paramAnalytics.Instance;
                }

                System.Configuration.Configuration configuration = System.Configuration.ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None);
                ConnectionStringSettings settings = configuration.ConnectionStrings.ConnectionStrings["CnDBAIEntities"];
                // The pattern matches from data source= up to and including its first semicolon,
                // so only that value is swapped: data source=old;initial catalog=X becomes data
                // source=db01,1433\SQL;initial catalog=X. A string with no match is left
                // unchanged.
                string connectionstrPatternToReplace = "connection string=\"data source=[^;]*;";
                string connectionstrToInsert = string.Format("connection string=\"data source={0};", instanceName);
                System.Text.RegularExpressions.Regex regExToReplace = new System.Text.RegularExpressions.Regex(connectionstrPatternToReplace);
                settings.ConnectionString = regExToReplace.Replace(settings.ConnectionString, connectionstrToInsert);

                // The same regex and the same replacement text are applied to the second
                // connection string, so both always name one server.
                settings = configuration.ConnectionStrings.ConnectionStrings["CnDBAIEntitiesInsertIdentity"];
                connectionstrToInsert = string.Format("connection string=\"data source={0};", instanceName);
                settings.ConnectionString = regExToReplace.Replace(settings.ConnectionString, connectionstrToInsert);

                // Adding missing keys first means the indexers below return an element instead of
                // null.
                CreateAppSettingsKey(configuration.AppSettings, "db:instanceName");
                CreateAppSettingsKey(configuration.AppSettings, "db:catalog");

                configuration.AppSettings.Settings["db:instanceName"].Value = instanceName;
                configuration.AppSettings.Settings["db:catalog"].Value = paramAnalytics.Database;

                try
                {
                    // Only modified sections are written to the exe's .config file. Any failure in
                    // the save or the refresh is swallowed, and a failed save skips the refresh.
                    configuration.Save(ConfigurationSaveMode.Modified, true);
                    // Only connectionStrings is reloaded, so ConfigurationManager.AppSettings in
                    // this process still shows the values from before the save.
                    System.Configuration.ConfigurationManager.RefreshSection("connectionStrings");
                }
                catch (Exception)
                {
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        private void CreateAppSettingsKey(AppSettingsSection appSettings, string key)
        {
            if (appSettings.Settings[key] == null)
            {
                appSettings.Settings.Add(key, null);
            }
        }

        private NetNamedPipeBinding GetNewNetNamedPipeBinding()
        {
            return new NetNamedPipeBinding()
            {
                MaxReceivedMessageSize = Int32.MaxValue
            };
        }

        /// <summary>
        /// Raises the received-message cap to Int32.MaxValue bytes and sets send and receive
        /// timeouts of 3 minutes 30 seconds. After OnStart's loop, only the first endpoint's
        /// instance of this binding is in effect.
        /// </summary>
        private NetTcpBinding GetNewNetTcpBinding()
        {
            return new NetTcpBinding()
            {
                MaxReceivedMessageSize = Int32.MaxValue,
                ReceiveTimeout = new TimeSpan(0, 3, 30),
                SendTimeout = new TimeSpan(0, 3, 30)
            };
        }

        /// <summary>
        /// Lets Program run the protected OnStart and OnStop from a console. args is passed as
        /// null, and OnStart never reads it.
        /// </summary>
        public void StartInteractive()
        {
            this.OnStart(null);
        }

        public void StopInteractive()
        {
            this.OnStop();
        }
        
        /// <summary>
        /// Binding port 0 on loopback makes the OS assign a free port. The listener is stopped
        /// before returning, so the port is only known to be free at that moment, and the
        /// ServiceHost binds it later.
        /// </summary>
        private static int GetRandomUnusedPort()
        {
            var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
            listener.Start();
            var port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        protected override void OnStart(string[] args)
        {
            try
            {
                // A non-null _stopRequest marks the service as started, so a second OnStart
                // without an OnStop returns without building another host.
                if (this._stopRequest != null)
                {
                    return;
                }
                this._stopRequest = new ManualResetEvent(false);

                // This one object is passed to the host as its singleton instance, so every
                // endpoint below dispatches calls to it.
                UserManagementService svcUserManagement = new UserManagementService();
                if (this.zalviroDALTcpServiceHost != null)
                {
                    this.zalviroDALTcpServiceHost.Close();
                }
               
                int theZalviRoLogPort;
                int? predefinedZalviRoLogPort = UserManagementService.ReadPredefinedZalviRoLogPort();
                // A stored port that is null or 0 counts as none, and a random loopback port is
                // used instead.
                if (predefinedZalviRoLogPort.HasValue && predefinedZalviRoLogPort.Value != 0)
                {
                    theZalviRoLogPort = predefinedZalviRoLogPort.Value;
                }
                else
                {
                    theZalviRoLogPort = GetRandomUnusedPort();
                }
                this.zalviroDALTcpServiceHost = new ServiceHost(svcUserManagement, new Uri[] 
                { 
                               new Uri(string.Format("{0}:{1}/{2}", "net.tcp://127.0.0.1", theZalviRoLogPort, "ZalviRoDriverService"))
                });
                // Each AddServiceEndpoint appends to Description.Endpoints, so endpointIndex++
                // points at the endpoint just added. An endpoint added without its matching
                // increment would shift every later behavior onto the wrong endpoint.
                int endpointIndex = 0;

                this.zalviroDALTcpServiceHost.AddServiceEndpoint(typeof(Driver.WCF.Secure.ICompanies), this.GetNewNetTcpBinding(), "Secure/Companies");
                this.zalviroDALTcpServiceHost.Description.Endpoints[endpointIndex++].Behaviors.Add(new ZalviRoAuthentBehavior());

                this.zalviroDALTcpServiceHost.AddServiceEndpoint(typeof(Driver.WCF.Secure.IGroups), this.GetNewNetTcpBinding(), "Secure/Groups");
                this.zalviroDALTcpServiceHost.Description.Endpoints[endpointIndex++].Behaviors.Add(new ZalviRoAuthentBehavior());

                this.zalviroDALTcpServiceHost.AddServiceEndpoint(typeof(Driver.WCF.Secure.IUsers), this.GetNewNetTcpBinding(), "Secure/Users");
                this.zalviroDALTcpServiceHost.Description.Endpoints[endpointIndex++].Behaviors.Add(new ZalviRoAuthentBehavior());

                this.zalviroDALTcpServiceHost.AddServiceEndpoint(typeof(Driver.WCF.Secure.IUsersGroups), this.GetNewNetTcpBinding(), "Secure/UsersGroups");
                this.zalviroDALTcpServiceHost.Description.Endpoints[endpointIndex++].Behaviors.Add(new ZalviRoAuthentBehavior());

                this.zalviroDALTcpServiceHost.AddServiceEndpoint(typeof(Driver.WCF.Secure.IDDIs), this.GetNewNetTcpBinding(), "Secure/DDIs");
                this.zalviroDALTcpServiceHost.Description.Endpoints[endpointIndex++].Behaviors.Add(new ZalviRoAuthentBehavior());

                this.zalviroDALTcpServiceHost.AddServiceEndpoint(typeof(Driver.WCF.Secure.IMenus), this.GetNewNetTcpBinding(), "Secure/Menus");
                this.zalviroDALTcpServiceHost.Description.Endpoints[endpointIndex++].Behaviors.Add(new ZalviRoAuthentBehavior());

                this.zalviroDALTcpServiceHost.AddServiceEndpoint(typeof(Driver.WCF.Secure.IProperties), this.GetNewNetTcpBinding(), "Secure/Properties");
                this.zalviroDALTcpServiceHost.Description.Endpoints[endpointIndex++].Behaviors.Add(new ZalviRoAuthentBehavior());

                this.zalviroDALTcpServiceHost.AddServiceEndpoint(typeof(Driver.WCF.Secure.IRights), this.GetNewNetTcpBinding(), "Secure/Rights");
                this.zalviroDALTcpServiceHost.Description.Endpoints[endpointIndex++].Behaviors.Add(new ZalviRoAuthentBehavior());

                this.zalviroDALTcpServiceHost.AddServiceEndpoint(typeof(Driver.WCF.Secure.ISecure), this.GetNewNetTcpBinding(), "Secure");
                this.zalviroDALTcpServiceHost.Description.Endpoints[endpointIndex++].Behaviors.Add(new ZalviRoAuthentBehavior());

                this.zalviroDALTcpServiceHost.AddServiceEndpoint(typeof(Driver.WCF.Secure.IRSSFeeds), this.GetNewNetTcpBinding(), "Secure/RSSFeeds");
                this.zalviroDALTcpServiceHost.Description.Endpoints[endpointIndex++].Behaviors.Add(new ZalviRoAuthentBehavior());

                this.zalviroDALTcpServiceHost.AddServiceEndpoint(typeof(Driver.WCF.Secure.IHomePage), this.GetNewNetTcpBinding(), "Secure/Homepages");
                this.zalviroDALTcpServiceHost.Description.Endpoints[endpointIndex++].Behaviors.Add(new ZalviRoAuthentBehavior());

                this.zalviroDALTcpServiceHost.AddServiceEndpoint(typeof(Driver.WCF.Secure.ILastExports), this.GetNewNetTcpBinding(), "Secure/LastExports");
                this.zalviroDALTcpServiceHost.Description.Endpoints[endpointIndex++].Behaviors.Add(new ZalviRoAuthentBehavior());

                this.zalviroDALTcpServiceHost.AddServiceEndpoint(typeof(IFileManager), this.GetNewNetTcpBinding(), "FileManagement");
                this.zalviroDALTcpServiceHost.Description.Endpoints[endpointIndex++].Behaviors.Add(new ZalviRoAuthentBehavior());

                this.zalviroDALTcpServiceHost.AddServiceEndpoint(typeof(WCF.MenuBuilder.IMenuBuilderManager), this.GetNewNetTcpBinding(), "MenuBuilderManagement");
                this.zalviroDALTcpServiceHost.Description.Endpoints[endpointIndex++].Behaviors.Add(new ZalviRoAuthentBehavior());

                this.zalviroDALTcpServiceHost.AddServiceEndpoint(typeof(WCF.OAuth2.IOAuth2Module), this.GetNewNetTcpBinding(), "OAuth2Management");
                this.zalviroDALTcpServiceHost.Description.Endpoints[endpointIndex++].Behaviors.Add(new ZalviRoAuthentBehavior());

                this.zalviroDALTcpServiceHost.AddServiceEndpoint(typeof(WCF.IZalviRoLogManager), this.GetNewNetTcpBinding(), "ZalviRoLog");
                this.zalviroDALTcpServiceHost.Description.Endpoints[endpointIndex++].Behaviors.Add(new ZalviRoAuthentBehavior());

                // Mono's net.tcp opens one socket per listen address: the endpoints share the base
                // address and one binding, and each call still reaches its contract by its own address.
                var sharedBinding = this.zalviroDALTcpServiceHost.Description.Endpoints[0].Binding;
                // Every endpoint's binding is replaced by the first endpoint's binding, so a
                // per-endpoint binding change made above this loop has no effect.
                foreach (var endpoint in this.zalviroDALTcpServiceHost.Description.Endpoints)
                {
                    endpoint.Binding = sharedBinding;
                    endpoint.ListenUri = this.zalviroDALTcpServiceHost.BaseAddresses[0];
                }

                // Open binds the port. If it throws, the catch logs and rethrows, and the port is
                // not published.
                this.zalviroDALTcpServiceHost.Open();

                UserManagementService.WriteZalviRoLogPort(theZalviRoLogPort);
            }
            catch (Exception ex)
            {
                // The formatted message goes to Trace under the ZalviRoDriverSvc category before
                // the exception is rethrown to the service runtime or to Program.
                var message = ex.GetMessage(true, 5, true, true);
                Trace.WriteLine("Error when starting service:\n" + message, "ZalviRoDriverSvc");
                throw ex;
            }
        }
    
        /// <summary>
        /// Requires a prior OnStart. Resetting _stopRequest to null lets a later OnStart build a
        /// fresh host.
        /// </summary>
        protected override void OnStop()
        {
            _stopRequest.Set();
            _stopRequest.Close();
            _stopRequest = null;

            if (this.zalviroDALTcpServiceHost != null)
            {
                this.zalviroDALTcpServiceHost.Close();
                this.zalviroDALTcpServiceHost = null;
                // Calls WriteZalviRoLogPort with null, the counterpart of the port written after
                // Open.
                Driver.WCF.UserManagementService.WriteZalviRoLogPort(null);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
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
        /// Also serves as the started flag checked at the top of OnStart.
        /// </summary>
        private ManualResetEvent _stopRequest;
        /// <summary>
        /// Null before OnStart and after OnStop.
        /// </summary>
        public System.ServiceModel.ServiceHost zalviroDALTcpServiceHost;
        private System.Diagnostics.EventLog eventLogSvc;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.eventLogSvc = new System.Diagnostics.EventLog();
            ((System.ComponentModel.ISupportInitialize)(this.eventLogSvc)).BeginInit();
            this.ServiceName = "CnDDALSvc";
            ((System.ComponentModel.ISupportInitialize)(this.eventLogSvc)).EndInit();

        }
        #endregion
    }

    /// <summary>
    /// Sender fault with code ZalviRoAuthenticationFault in namespace zalviro.dal.service, with its
    /// reason text tagged with the calling thread's UI culture.
    /// </summary>
    internal class RequestZalviRoAuthentFault : FaultException
    {
        public RequestZalviRoAuthentFault(string validationErrorDetail)
            : base(new FaultReason(new FaultReasonText(validationErrorDetail, Thread.CurrentThread.CurrentUICulture)), 
                    FaultCode.CreateSenderFaultCode("ZalviRoAuthenticationFault", "zalviro.dal.service"))
        { }
    }

    /// <summary>
    /// Server-side inspector added to every endpoint by ZalviRoAuthentBehavior. It works out the
    /// caller's user name for each incoming request.
    /// </summary>
    internal class ZalviRoAuthentDispatchMessageInspector : IDispatchMessageInspector
    {
        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            string requestCnxId = null;
            string user = null;
            string company = null;
            Driver.WCF.MyAuthHelper.protocol protocol;
            // Headers are looked up by name in the zalviro.dal.service namespace. A missing cnxid
            // header leaves requestCnxId null.
            var headerPos = request.Headers.FindHeader("cnxid", "zalviro.dal.service");
            if (headerPos >= 0)
            {
                requestCnxId = request.Headers.GetHeader<string>(headerPos);
            }
            headerPos = request.Headers.FindHeader("dvuser", "zalviro.dal.service");
            if (headerPos >= 0)
            {
                var dvuser = request.Headers.GetHeader<string>(headerPos);
                // When CrackParameter accepts the value, the user part may carry a company after
                // '@': alice@acme gives user alice and company acme, while plain alice leaves
                // company null. When it rejects the value, the raw header text is used as the
                // user.
                if (Driver.WCF.MyAuthHelper.CrackParameter(dvuser, out protocol, out user))
                {
                    string[] userAndCompany = user.Split(new char[]
                {
                    '@'
                });
                    user = userAndCompany[0];
                    if (userAndCompany.GetLength(0) > 1)
                    {
                        company = userAndCompany[1];
                    }
                }
                else
                {
                    user = dvuser;
                }
            }
            else
            {
                // Without a dvuser header, the caller's Windows identity is used and the domain is
                // dropped: CORP\alice becomes alice, and a name with no backslash is kept whole.
                protocol = Driver.WCF.MyAuthHelper.protocol.NT;
                user = ServiceSecurityContext.Current.WindowsIdentity.Name;
                string[] domainAndUser = user.Split(new char[] { '\\' });
                if (domainAndUser.GetLength(0) > 1)
                {
                    user = domainAndUser[1];
                }
            }
            // Both values go on the current operation's outgoing headers, so they can be read from
            // OperationContext later in the same call, and they are sent with the reply.
            OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("user", "zalviro.dal.service", user));
            // with its serializer, a null cnxid is written as nil (Mono's CreateHeader can't type a null value)
            OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("cnxid", "zalviro.dal.service", requestCnxId, new System.Runtime.Serialization.DataContractSerializer(typeof(string))));
            // No correlation state is needed, because BeforeSendReply does nothing.
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
        }
    }

    /// <summary>
    /// Client-side counterpart that adds the dvuser and cnxid headers, in the same namespace, that
    /// the dispatch inspector reads.
    /// </summary>
    internal class ZalviRoAuthentClientMessageInspector : IClientMessageInspector
    {
        internal string dvUser;
        internal string cnxID;

        public ZalviRoAuthentClientMessageInspector(string _dvUser, string _cnxID)
        {
            this.dvUser = _dvUser;
            this.cnxID = _cnxID;
        }

        public object BeforeSendRequest(ref Message request, IClientChannel channel)
        {
            // Null values are skipped. A client built without a user sends no dvuser header, and
            // the server then falls back to the Windows identity.
            if (dvUser != null)
            {
                request.Headers.Add(MessageHeader.CreateHeader("dvuser", "zalviro.dal.service", dvUser));
            }
            if (cnxID != null)
            {
                request.Headers.Add(MessageHeader.CreateHeader("cnxid", "zalviro.dal.service", cnxID));
            }
            return null;
        }

        public void AfterReceiveReply(ref Message reply, object correlationState)
        {
        }
    }

    /// <summary>
    /// The parameterless constructor, the one OnStart uses, leaves dvUser and cnxID null. The
    /// two-argument form carries these values to the client inspector.
    /// </summary>
    public class ZalviRoAuthentBehavior : IEndpointBehavior
    {
        string dvUser;
        string cnxID;

        public ZalviRoAuthentBehavior()
        {
        }

        public ZalviRoAuthentBehavior(string _dvUser, string _cnxID)
        {
            dvUser = _dvUser;
            cnxID = _cnxID;
        }

        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        /// <summary>
        /// Runs when the behavior is attached to a client endpoint, and adds an inspector that
        /// carries the values given to the constructor.
        /// </summary>
        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
            clientRuntime.MessageInspectors.Add(
                new ZalviRoAuthentClientMessageInspector(this.dvUser, this.cnxID));
        }

        /// <summary>
        /// Runs on the service side for each endpoint built in OnStart, adding a new dispatch
        /// inspector to it.
        /// </summary>
        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors
                .Add(new ZalviRoAuthentDispatchMessageInspector());
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }
    }
}
