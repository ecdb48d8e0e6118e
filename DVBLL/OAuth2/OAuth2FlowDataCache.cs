using System;
using System.Collections.Concurrent;
using ZalviRo.Core.Collections.Generic;

namespace DVBLL.OAuth2.OAuth2FlowData
{
    /// <summary>The values one sign-in flow keeps between its requests, by name, until it expires.</summary>
    public class OAuth2FlowData : CacheExpiration<string, OAuth2FlowData>
    {
        private readonly ConcurrentDictionary<string, object> _values = new ConcurrentDictionary<string, object>();

        public OAuth2FlowData(DateTime expirationTime) : base(expirationTime) { }

        /// <summary>null for a name never set.</summary>
        public object this[string name]
        {
            get { object value; return _values.TryGetValue(name, out value) ? value : null; }
            set { _values[name] = value; }
        }
    }

    /// <summary>The flow data of the sign-ins under way, by flow id (the OAuth2 state).</summary>
    public class OAuth2FlowDataCache : SynchronizedCache<string, OAuth2FlowData>
    {
        /// <summary>The flow's data, new (living ttlInSeconds) when the flow has none or it has expired.</summary>
        public OAuth2FlowData GetOrCreateOAuth2FlowData(string flowId, int ttlInSeconds)
        {
            return Lookup(flowId, true, id => new OAuth2FlowData(DateTime.Now.AddSeconds(ttlInSeconds)));
        }
    }
}
