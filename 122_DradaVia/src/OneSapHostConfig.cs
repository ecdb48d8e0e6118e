/*
 * Settings for one SAP gateway registration, stored as a value in SapHostsConfig; the constructor
 * supplies the defaults written to a new config file.
 */
using System;

namespace DradaVia
{
    public class OneSapHostConfig
    {

        public string Host { get; set; }
        public int SystemNumber { get; set; }
        public string ServerName { get; set; }

        /// <summary>
        /// An empty or blank value falls back to Config.LogDir in OneSapHostServer.StartServer.
        /// </summary>
        public string LogDir { get; set; }

        public bool Disabled { get; set; }

        public string FilterName { get; set; }

        public bool IDocServer { get; set; }

        public OneSapHostConfig()
        {

            Host = "192.168.0.30";
            SystemNumber = 00;
            ServerName = "CNDNSINOTIFY";
            FilterName = "SapNotify";

            LogDir = String.Empty;

            Disabled = false;
            IDocServer = false;


        }

    }
}
