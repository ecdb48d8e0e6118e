/*
 * Answers query requests asynchronously in Send mode. BeginProcessRequest copies the query string
 * into a writable collection and calls InternalBegin. InternalBegin picks the user, fills a
 * default parameter-value option, stamps a request id, parses a Google Visualization data source
 * request when tqx is present, and starts DWAsyncProcess. InternalEnd removes the result from
 * Global.AsyncProcessCache and sends it. Menu_QueryHandlerFactory chooses, per request, between
 * Menus_QueryWithRWSState and Menus_Query.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using ZalviRo.Security.Cryptography;
using ggo;
using ggo.Html;
using ggo.Http;
using ggo.Web.Localization;
using ggo.Web.UI;
using ggo.Web.UI.Html;
using ggo.Web.UI.Localization;
using ggo.FileSystem;
using ggo.Win32;
using ggo.Collections.Generic;
using DVBLL;
using DVWEB;
using DVWEB.ResourceProvider;
using ZalviRo.Web.Google.Visualization.DataSource;

namespace DVWEB
{
    /////////////////////////////////////////////////////////////////////////////
    /////////////////////////////////////////////////////////////////////////////
    public class Menus_QueryImpl : IHttpAsyncHandler
    {
        //------------------------------------------------------------------
        public void ProcessRequest(HttpContext context)
        {
        }

        //------------------------------------------------------------------
        public bool IsReusable
        {
            get { return false; }
        }

        //------------------------------------------------------------------
        public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, Object extraData)
        {
            // Request.QueryString is read-only, so it is parsed again into a new collection that
            // InternalBegin can modify with the request id and default options.
            NameValueCollection qs = HttpUtility.ParseQueryString(context.Request.QueryString.ToString());
            return Menus_QueryImpl.InternalBegin(context, qs, cb, extraData);
        }

        //------------------------------------------------------------------
        public void EndProcessRequest(IAsyncResult result)
        {
            Menus_QueryImpl.InternalEnd(result);
        }

        //------------------------------------------------------------------
        //
        //  InternalBegin
        //
        internal static IAsyncResult InternalBegin(HttpContext context, NameValueCollection qs, AsyncCallback cb, Object extraData)
        {
            DVUser dvuser;

            // The format check is case-insensitive, so "Google Data Table" also selects
            // DWState.GetDVUser(true). Every other format, and a missing one, uses DWState.DVUser.
            if (DVQS.GetFormat(qs) != null && DVQS.GetFormat(qs).ToLower() == "google data table")
                dvuser = DWState.GetDVUser(true);
            else
            {
                dvuser = DWState.DVUser;
            }

            // The default is filled only when the option is absent. Next, each call stores a new
            // GUID in "N" form (32 hex digits, no hyphens) under __reqId, replacing any value the
            // client sent.
            if (DVQS.GetParamValueOptions(qs) == null) DVQS.SetParamValueOptions(qs, DVQS.ParamValueOptions.DefaultValuesNotMandatory);

            // Generate ReqId:
            qs["__reqId"] = System.Guid.NewGuid().ToString("N");

            //
            // Google DataSource Query
            //

            DataSourceRequest r = null;

            // A tqx parameter marks a Google Visualization data source request. Without it, r
            // stays null and is passed as null to Begin.
            if (qs["tqx"] != null)
            {
                r = new DataSourceRequest(context.Request);

                try
                {
                    r.ValidateParameters();
                    r.ParseQuery();
                }
                catch (System.Exception e)
                {
                    // A validation or parse failure ends the request through Fail, receiving the
                    // partly built r, instead of starting the Send process.
                    return DWAsyncProcess.Fail(context, cb, qs, e, r);
                }
            }

            return DWAsyncProcess.Begin(context, cb, dvuser, qs, DWAsyncProcessMode.Send, r);
        }

        //------------------------------------------------------------------
        //
        //  InternalEnd
        //
        internal static void InternalEnd(IAsyncResult result)
        {
            // Only DVAsyncProcessResult instances are removed from the cache, and the removal
            // happens before Send; Send is still called for every result type.
            if (result is DVAsyncProcessResult)
            {
                Global.AsyncProcessCache.Remove(result as DVAsyncProcessResult);
            }

            DWAsyncProcess.Send(result);
        }

    }

    /////////////////////////////////////////////////////////////////////////////
    /////////////////////////////////////////////////////////////////////////////
    public class Menu_QueryHandlerFactory : IHttpHandlerFactory
    {
        //------------------------------------------------------------------
        public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated)
        {
            IHttpHandler httpHandler;

            // A session reported as new gets the handler that also implements
            // IRequiresSessionState, giving it read-write session state. Any other request gets
            // Menus_Query.
            if (((Global)context.ApplicationInstance).GetKnownSessionsMap().IsNewSession(context))
                httpHandler = new Menus_QueryWithRWSState();
            else
                httpHandler = new Menus_Query();
            return httpHandler;
        }

        //------------------------------------------------------------------
        public void ReleaseHandler(IHttpHandler handler)
        {
        }

        //------------------------------------------------------------------
        public bool IsReusable
        {
            get { return false; }
        }

    }
}
