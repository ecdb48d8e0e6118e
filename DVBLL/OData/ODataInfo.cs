using System;
using SECHLPSXLib;

namespace DVBLL.OData
{
    /// <summary>How the OData server caches a query's rows (the query's ODataCacheMode).</summary>
    public enum ZalviroODataCacheMode
    {
        NoCache = 0,
        Delayed = 1,
        NoExpiration = 2
    }

    /// <summary>
    /// The OData link of a project item, as the OData tools (061) answer it; kept in a page's view state.
    /// </summary>
    [Serializable]
    public class ODataInfo
    {
        /// <summary>The item is not published over OData.</summary>
        public static readonly ODataInfo NullODataInfo = new ODataInfo();

        public bool Enabled { get; set; }
        public string ODataUrl { get; set; }
        public ZalviroODataCacheMode CacheMode { get; set; }
        public int CacheDelay { get; set; }
        /// <summary>0 minutes, 1 hours, 2 days.</summary>
        public int CacheDelayUnit { get; set; }
        public bool GlobalCache { get; set; }

        public ODataInfo()
        {
        }

        public ODataInfo(ID7ProjectItemODataInfo info)
        {
            Enabled = info.Enabled;
            ODataUrl = info.ODataUrl;
            CacheMode = (ZalviroODataCacheMode)info.CacheMode;
            CacheDelay = info.CacheDelay;
            CacheDelayUnit = info.CacheDelayUnit;
            GlobalCache = info.GlobalCache;
        }
    }
}
