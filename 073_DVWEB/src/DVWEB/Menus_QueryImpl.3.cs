/*
 * Asynchronous handler for menu queries. BeginProcessRequest copies the query string and hands it
 * to InternalBegin. InternalBegin chooses how to load the user and sets default options. It tags
 * the call with a fresh request id, optionally validates and parses Google Visualization tq/tqx
 * parameters, and starts DWAsyncProcess. InternalEnd drops the result from
 * Global.AsyncProcessCache and sends it.
 */
using System;
using System.Collections.Specialized;
using System.Security;
using System.Web;
using System.Xml.XPath;
using DVBLL;
using ZalviRo.Web.Google.Visualization.DataSource;

namespace DVWEB
{
    public class Menus_QueryImpl : IHttpAsyncHandler
    {
        public void ProcessRequest(HttpContext context)
        {
        }

        public bool IsReusable
        {
            get
            {
                return false;
            }
        }

        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
        {
            // ParseQueryString returns a writable copy; Request.QueryString itself is read-only,
            // and InternalBegin adds keys.
            NameValueCollection qs = HttpUtility.ParseQueryString(context.Request.QueryString.ToString());

            return InternalBegin(context, qs, cb, extraData);
        }

        public void EndProcessRequest(IAsyncResult result)
        {
            InternalEnd(result);
        }

        internal static IAsyncResult InternalBegin(HttpContext context, NameValueCollection qs, AsyncCallback cb, object extraData)
        {
            DVUser dvUser;
            bool isReportRequest = false;
            // The format comparison is case-insensitive, so "Google Data Table" also counts as a
            // report request.
            if (DVQS.GetFormat(qs) != null && DVQS.GetFormat(qs).ToLower() == "google data table") {
                isReportRequest = true;
                dvUser = DWState.GetDVUser( isReportRequest );
            }
            else {
                dvUser = DWState.DVUser;
            }

			if (!DVQS.GetParamValueOptions(qs).HasValue) {
                DVQS.SetParamValueOptions(qs, DVQS.ParamValueOptions.FirstValue);
			}

			// Format "N" gives 32 hex digits without hyphens.
			string callIdToBeSubmitted = Guid.NewGuid().ToString("N");
			qs["__reqId"] = callIdToBeSubmitted;

			DataSourceRequest reqTq = null;

			if (qs["tqx"] != null)
			{
				reqTq = new DataSourceRequest(context.Request);
				try
				{
					reqTq.ValidateParameters();
					reqTq.ParseQuery();
				}
				catch (Exception ex)
				{
					// A bad tqx or tq does not throw from here; it is handed to
					// DWAsyncProcess.Fail with the partly built request.
					return DWAsyncProcess.Fail(context, cb, qs, ex, reqTq);
				}
			}

			return DWAsyncProcess.Begin(context, cb, dvUser, qs, DWAsyncProcessMode.Send, reqTq);
        }

        internal static void InternalEnd(IAsyncResult result)
        {
            if (result is DVAsyncProcessResult)
            {
                Global.AsyncProcessCache.Remove(result as DVAsyncProcessResult);
            }

            DWAsyncProcess.Send(result);
        }
    }
}
