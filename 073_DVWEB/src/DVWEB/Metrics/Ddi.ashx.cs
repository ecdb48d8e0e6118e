/*
 * Serves connection cache metrics over HTTP. After the access check it reads the format and an
 * optional "take" value, gets a snapshot from a static cache entry keyed "ddi", sorts its entries
 * and formats the sorted list.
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
    /// Summary description for Ddi
    /// </summary>
    public class Ddi : IHttpHandler, IRequiresSessionState
    {
        static MetricsCache<ConnectionCacheMetrics> _cache = new MetricsCache<ConnectionCacheMetrics>();
        public void ProcessRequest(HttpContext context)
        {
	        bool usingAccessKey;
	        if (!MetricsCommon.IsAccessKeyValidOrIsZalviRoSuperAdmin(context, out usingAccessKey))
		        return;
            ZalviRo.Server.Metrics.Formatting format = ZalviRo.Server.Metrics.Common.GetFormat(context.Request.QueryString["__format"]);
            int? take = ZalviRo.Server.Metrics.Common.GetTake(context.Request.QueryString["take"]);
            MapKeyToExpandoObjectBase metrics = _cache.GetOrUpdate("ddi", () => new ConnectionCacheMetrics(format, take), 3).ToDictionary();

            var data = metrics.MapKeyToValue.ToList();

            // Busiest entries come first, by Cached plus Active, with ties ordered by key. A total
            // of 2+3=5 sorts before 4+0=4, and two totals of 5 sort alphabetically.
            data = data.OrderByDescending(d => d.Value.Cached.Value + d.Value.Active.Value).ThenBy(d => d.Key).ToList();

            // The four-argument overload formats the sorted list rather than the dictionary's own
            // order.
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
