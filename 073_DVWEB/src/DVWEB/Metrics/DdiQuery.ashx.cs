/*
 * HTTP handler that reports DDI query metrics after an access check, in the format named by the
 * __format query value. The metrics object is cached under one fixed key with a three-second
 * lifetime. Because of this, the format and take of the request that filled the entry apply to
 * later requests while that entry is held. Rows are sorted by the sum of their median and average
 * times, highest first, and ties are ordered by key.
 */
using System;
using System.Dynamic;
using System.Linq;
using System.Web;
using System.Web.SessionState;

using ZalviRo.Core.Collections.Generic;
using ZalviRo.Newtonsoft.Json;
using ZalviRo.Server.Metrics;

using DVWEB.Metrics.Caching;

using Formatting = ZalviRo.Server.Metrics.Formatting;

namespace DVWEB.Metrics
{
    /// <summary>
    /// Summary description for DdiQuery
    /// </summary>
    public class DdiQuery : IHttpHandler, IRequiresSessionState
    {
        private static MetricsCache<ConnectionCacheDdiMetrics> _cache = new MetricsCache<ConnectionCacheDdiMetrics>();

        public void ProcessRequest(HttpContext context)
        {
            bool unmaskWithCnDDBA;
            if (!MetricsCommon.IsAccessKeyValidOrIsZalviRoSuperAdmin(context, out unmaskWithCnDDBA))
                return;

            var format = context.Request.QueryString["__format"].GetFormat();
            var take = context.Request.QueryString["take"].GetTake();

            var apiMetrics = _cache.GetOrUpdate("ddiquery", () => new ConnectionCacheDdiMetrics(format, "Query", take), 3).ToDictionary();
            var sortedApiMetrics = apiMetrics.MapKeyToValue.ToList();
            sortedApiMetrics = sortedApiMetrics.OrderByDescending(data => OrderByValue(data.Value)).ThenBy(data => data.Key).ToList();
            var formattedMetrics = MetricsCommon.Format(apiMetrics, sortedApiMetrics, format, unmaskWithCnDDBA);

            context.Response.ContentType = format.GetContentType();
            context.Response.Write(formattedMetrics);
        }

        /// <summary>
        /// A missing or null MedianTime or AvgTime counts as zero, and any error while reading them
        /// is swallowed, which keeps the sum so far. For example, MedianTime 2.5 and AvgTime 4 give
        /// 6.5.
        /// </summary>
        internal static double OrderByValue(ExpandoObject obj)
        {
            var val = 0d;
            dynamic item = obj;

            try
            {
                if (obj.ContainsKey("MedianTime") && null != item.MedianTime)
                    val += item.MedianTime.Value;
                if (obj.ContainsKey("AvgTime") && null != item.AvgTime)
                    val += item.AvgTime.Value;
            }
            catch (Exception)
            {
            }

            return val;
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
