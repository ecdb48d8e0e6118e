/*
 * Serves CPU metrics over HTTP. After the access check it reads the "__format" query value, takes
 * a CPU snapshot from a static cache entry keyed "cpu", converts it to a dictionary and writes it
 * with the content type that matches the format.
 */
using System.Xml;
using ZalviRo.Data;
using ZalviRo.Data.Microsoft.EntityDataReader;
using ZalviRo.Web.UI.Controls;
using ZalviRo.Server.Metrics;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using DVWEB.Metrics.Caching;

namespace DVWEB.Metrics
{
    /// <summary>
    /// Summary description for Cpu
    /// </summary>
    public class Cpu : IHttpHandler, IRequiresSessionState
    {
        /// <summary>
        /// Static, so one cache outlives the new handler instance made for each request.
        /// </summary>
        static MetricsCache<ZalviRoServerProcessCPUMetrics> _cache = new MetricsCache<ZalviRoServerProcessCPUMetrics>();

        public void ProcessRequest(HttpContext context)
        {
	        bool usingAccessKey;
	        // When access is denied, the helper has already set 401 and ended the response.
	        if (!MetricsCommon.IsAccessKeyValidOrIsZalviRoSuperAdmin(context, out usingAccessKey))
		        return;
            ZalviRo.Server.Metrics.Formatting format = ZalviRo.Server.Metrics.Common.GetFormat(context.Request.QueryString["__format"]);
            string str = MetricsCommon.Format(_cache.GetOrUpdate("cpu", () => new ZalviRoServerProcessCPUMetrics(), 3).ToDictionary(), format, usingAccessKey);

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
