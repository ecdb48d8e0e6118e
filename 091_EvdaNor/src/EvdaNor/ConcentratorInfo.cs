/*
 * Holds one configuration server's connection settings, its agents keyed by agent id, and its
 * hierarchy XML, with a client to talk to it that is created on first use. The constructor sets
 * empty strings, zero x and y, a Port of -1 and an empty agent set, so a new instance always has
 * Subscribers.
 */
using System.Collections.Generic;

namespace EvdaNor
{
    public partial class ConcentratorInfo
    {
        #region Constructor

        /// <summary>
        /// Initializes the data member fields to their default
        /// values.
        /// </summary>
        public ConcentratorInfo()
        {
            this.Name = "";
            this.x = 0;
            this.y = 0;
            this.IP = "";
            this.Port = -1;
            this.Subscribers = new TSubscribers();
            this.XMLHierarchy = "";
        }

        #endregion

        #region Properties

        public string Name;
        public int x;
        public int y;
        public string IP;
        public string SS;
        public string ConnectionStatus;
        public int Port;
        public int Connection = -1;
        public int LastConnectionStatus = -1;
        /// <summary>
        /// Agents of one server. Add builds the AgentInfo from its arguments and stores it under
        /// sKey. A key already present makes the dictionary Add throw instead of replacing the
        /// entry, so callers remove the old entry first.
        /// </summary>
        public class TSubscribers : Dictionary<string, AgentInfo>
        {
            public AgentInfo Add(string XSLHierarchy, string XMLConf, string ID, string sKey)
            {
                AgentInfo anAgent = new AgentInfo();
                anAgent.XSLHierarchy = XSLHierarchy;
                anAgent.XMLConf = XMLConf;
                anAgent.ID = ID;
                anAgent.Key = sKey;
                base.Add(sKey, anAgent);
                return anAgent;
            }
        };
        public string XMLHierarchy;
        public TSubscribers Subscribers;

        //=======================================
        //Caching the result for OpenIDEFromCache
        //and OpenCacheFromIDE
        public Interop.CachedData.ICacheData _CachedData;
        //========================================

        public XMLConfClientX.XMLConfClientX _XMLConfClient;
        /// <summary>
        /// The client is created on the first read and kept in _XMLConfClient, so every later read
        /// returns that same object for this server.
        /// </summary>
        public XMLConfClientX.XMLConfClientX XMLConfClient
        {
            get
            {
                if (_XMLConfClient == null)
                {
                    _XMLConfClient = new XMLConfClientX.XMLConfClientX();
                }
                return _XMLConfClient;
            }
        }

       
        #endregion

    }
}
