/*
 * Serves process memory metrics over HTTP. After the access check it takes a snapshot from a
 * static cache entry keyed "memory", formats it in the requested "__format" and writes it with the
 * matching content type.
 */
using System;
using System.Linq;
using System.Web;
using ZalviRo.Server.Metrics;
using DVWEB;
using DVWEB.Metrics.Caching;
using System.Web.SessionState;

namespace DVWEB.Metrics
{
    /// <summary>
    /// Summary description for Memory
    /// </summary>
    public class Memory : IHttpHandler, IRequiresSessionState
    {
        /// <summary>
        /// Its own cache, passed 3 where the Dashboard's memory cache is passed 15.
        /// </summary>
        static MetricsCache<ZalviRoServerProcessMemoryMetrics> _cache = new MetricsCache<ZalviRoServerProcessMemoryMetrics>();

        public void ProcessRequest(HttpContext context)
        {
            bool usingAccessKey;
            if (!MetricsCommon.IsAccessKeyValidOrIsZalviRoSuperAdmin(context, out usingAccessKey))
                return;

            Formatting format = ZalviRo.Server.Metrics.Common.GetFormat(context.Request.QueryString["__format"]);
            // usingAccessKey lets Format refuse the ExecSql format for callers who got in with a
            // key.
            string str = MetricsCommon.Format(_cache.GetOrUpdate("memory", () => new ZalviRoServerProcessMemoryMetrics(), 3).ToDictionary(), format, usingAccessKey);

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
