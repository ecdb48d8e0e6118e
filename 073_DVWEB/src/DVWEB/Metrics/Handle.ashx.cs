/*
 * Serves process handle metrics over HTTP. Once the access check passes, it takes a
 * ZalviRoServerProcessHandleMetrics snapshot from the cache under key "handle", creating one when
 * the cache supplies none. It turns the snapshot into a dictionary, formats it as the __format
 * query value asks (the isSysAdmin flag also goes to Format), and writes the result with the
 * content type that matches that format. The cache is static, so all requests share it.
 */
using System.Web;
using System.Web.SessionState;
using ZalviRo.Server.Metrics;
using static DVWEB.Metrics.MetricsCommon;

namespace DVWEB.Metrics
{
    public class Handle : IHttpHandler, IRequiresSessionState
    {
        private static Caching.MetricsCache<ZalviRoServerProcessHandleMetrics> _cache =
            new Caching.MetricsCache<ZalviRoServerProcessHandleMetrics>();

        public void ProcessRequest(HttpContext context)
        {
            string[] processNames = ZalviRoServerProcessCPUMetrics.ProcessNames;

            bool isSysAdmin;
            if (!IsAccessKeyValidOrIsZalviRoSuperAdmin(context, out isSysAdmin))
            {
                // A failed check ends the handler without writing anything itself.
                return;
            }

            // The format string comes straight from the query, so one cached snapshot can be
            // rendered in any format.
            ZalviRo.Server.Metrics.Formatting format = ZalviRo.Server.Metrics.Common.GetFormat(context.Request.QueryString["__format"]);
            var obj_ZalviRoServerProcessHandleMetrics = _cache.GetOrUpdate("handle",
                () => new ZalviRoServerProcessHandleMetrics(),
                3);

            string data = Format(obj_ZalviRoServerProcessHandleMetrics.ToDictionary(), format, isSysAdmin);

            context.Response.ContentType = ZalviRo.Server.Metrics.Common.GetContentType(format);
            context.Response.Write(data);
        }

        public bool IsReusable
        {
            get { return false; }
        }
    }
}
