/*
 * Serves DDI connect metrics over HTTP. After the access check it reads the format and an optional
 * "take", builds or reuses a DDI snapshot for the "Connect" category under the cache key
 * "ddiconnect", sorts it and writes the formatted result.
 */
using System.Xml;
using ZalviRo.Data;
using ZalviRo.Data.Microsoft.EntityDataReader;
using System.Data;
using ZalviRo.Server.Metrics;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using DVWEB.Metrics.Caching;

namespace DVWEB.Metrics
{
    /// <summary>
    /// Summary description for DdiConnect
    /// </summary>
    public class DdiConnect : IHttpHandler, IRequiresSessionState
    {

/// <summary>
/// This static cache is shared by all requests and is separate from the Dashboard's caches of the
/// same type.
/// </summary>
static MetricsCache<ConnectionCacheDdiMetrics> _cache = new MetricsCache<ConnectionCacheDdiMetrics>();

        public void ProcessRequest(HttpContext context)
        {
	        bool usingAccessKey;
	        if (!MetricsCommon.IsAccessKeyValidOrIsZalviRoSuperAdmin(context, out usingAccessKey))
		        return;
            ZalviRo.Server.Metrics.Formatting format = ZalviRo.Server.Metrics.Common.GetFormat(context.Request.QueryString["__format"]);
            int? take = ZalviRo.Server.Metrics.Common.GetTake(context.Request.QueryString["take"]);
            MapKeyToExpandoObjectBase metrics = _cache.GetOrUpdate("ddiconnect", () => new ConnectionCacheDdiMetrics(format, "Connect", take), 3).ToDictionary();
            var data = metrics.MapKeyToValue.ToList();

            // Sorted descending by the value DdiQuery.OrderByValue computes for each entry, with
            // ties ordered by key so the output order stays stable between calls.
            data = data.OrderByDescending(d => DdiQuery.OrderByValue(d.Value)).ThenBy(d => d.Key).ToList();

            string str = MetricsCommon.Format(metrics, data, format, usingAccessKey);

            context.Response.ContentType = ZalviRo.Server.Metrics.Common.GetContentType(format);
            context.Response.Write(str);
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }
    }
}
