using System.Collections.Generic;
using System.Linq;
using ERPConnect;
using ZalviRo.dordelix.Misc;
using ZalviRo.dordelix;
using System.Threading;
using System.Net;
using ZalviRo.dordelix.Network;
using ZalviRo.dordelix.Diagnostics;
using NRFILTERENGINELib;

namespace DradaVia
{
    /// <summary>
    /// Owns every host server, the shared event logger and the local machine's IPv4 address.
    /// </summary>
    class Server
    {

        public const string ServerName = "DradaVia";

        /// <summary>
        /// Must match the function and parameter names registered and read in OneSapHostServer.
        /// </summary>
        public const string ZZ_ZALVIRO_QUAVEVIO_NOTIFY = "ZZ_ZALVIRO_QUAVEVIO_NOTIFY";
        public const string I_EVENTID = "I_EVENTID";
        public const string I_DATA = "I_DATA";

        private Config config;
        public bool ServerStopping { get; set; }

        public string ServerIP { get; set; }

        public Config Config
        {
            get
            {
                return this.config;
            }
        }

        public EventLogger Logger
        {
            get
            {
                return this.logger;
            }
        }

        private SapHostsServers servers = new SapHostsServers();

        private EventLogger logger = new EventLogger(ServerName);

        public Server(Config config)
        {
            this.config = config;

            // get the IPV4 of the DNS name
            this.ServerIP = ZalviRo.dordelix.Network.Helpers.GetFirstIPV4Address(System.Net.Dns.GetHostName());
        }

        /// <summary>
        /// Stop servers on all sap servers
        /// </summary>
        public void Stop()
        {

            // Set first so internal exceptions raised during the stop do not restart hosts.
            this.ServerStopping = true;
            // launch different thread to stop servers because
            // it seems that the hack to stop beeing stucks in teh server callback will not work
            // if if these stop commands are also launched from a server callback
            foreach (KeyValuePair<string, OneSapHostServer> _sapHostServer in this.servers)
            {
                ThreadPool.QueueUserWorkItem(new WaitCallback(_sapHostServer.Value.StopServerWaitCallback), null);
            }
        }

        public void Start()
        {
            this.Start(false);
        }

        public void Start(bool restart)
        {

            if (restart)
            {
                // Stop on pool threads as in Stop(), but wait for every host to finish stopping before restarting.
                this.ServerStopping = true;
                using (CountdownEvent stopped = new CountdownEvent(this.servers.Count))
                {
                    foreach (KeyValuePair<string, OneSapHostServer> _sapHostServer in this.servers)
                    {
                        OneSapHostServer host = _sapHostServer.Value;
                        ThreadPool.QueueUserWorkItem(state => { try { host.StopServerWaitCallback(null); } finally { stopped.Signal(); } });
                    }
                    stopped.Wait();
                }
            }

            // create all servers if needed
            if (this.servers.Count == 0)
            {
                foreach (KeyValuePair<string, OneSapHostConfig> _sapHostConfig in this.config.SapHostsConfig)
                {
                    // create servers
                    this.servers[_sapHostConfig.Key] = new OneSapHostServer(this, _sapHostConfig.Value);
                }
            }


            // Reset before starting so internal errors during normal running trigger a restart.
            this.ServerStopping = false;
            foreach (KeyValuePair<string, OneSapHostServer> _sapHostServer in this.servers)
            {
                // Disabled hosts are still built and resolved, just not started.
                if (!_sapHostServer.Value.Config.Disabled)
                {
                    _sapHostServer.Value.StartServer();
                }
            }
        }
    }
}
