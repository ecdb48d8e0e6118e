/*
 * HTTP handler that runs the request path as a command against a company database and returns the
 * rows as JSON. The path comes from the route value "pathInfo", or else from PathInfo without its
 * first character. Its first segment names the company, and the remaining segments are rebuilt
 * into the command text. The connection uses the Windows identity together with the UID and PWD
 * held in the session, so the session must already hold that object. Errors go to the shared
 * handler with the label "reading columns".
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Routing;
using System.Web.SessionState;

using ZalviRo.Newtonsoft.Json;

using ZalviRo.Core.Strings;
using ZalviRo.Data;

using DVBLL.Ddi;
using DVBLL.Web.Protocol.Http;

namespace DVWEB.Ddi
{
    /// <summary>
    /// Summary description for Columns
    /// </summary>
    public class Columns : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            try
            {
                string path = RouteTable.Routes.GetRouteData(new HttpContextWrapper(context))?.Values["pathInfo"] as string ?? context.Request.PathInfo?.SmartSubString(1) ?? string.Empty;

                var split = Helper.SplitPath(path);
                var fullPath = Helper.BuildPath(split.Skip(1).ToArray());
                var company = split.FirstOrDefault();

                var dvUser = DWState.DVUser;

                // This cast has no null check. If the session lacks the entry, the member access
                // on the next line throws NullReferenceException, and the catch below reports it.
                var idvWebPropertiesForCustomAuthentication = (IDVWEBPropertiesForCustomAuthentication)context.Session["IDVWEBPropertiesForCustomAuthentication"];
                using (var dbConnctionHolder = new IDbConnectionHolder(context.User.Identity as System.Security.Principal.WindowsIdentity, company, idvWebPropertiesForCustomAuthentication.DWCookie_UID, idvWebPropertiesForCustomAuthentication.DWCookie_PWD))
                {
                    var cmd = dbConnctionHolder.DbConnection.CreateCommand();
                    cmd.CommandType = (System.Data.CommandType)0x20000000;
                    cmd.CommandText = fullPath;

                    using (var rdr = cmd.ExecuteReader())
                    {
                        var rowsJson = ((System.Data.IDataReader)rdr).ToJson(false);   // the rows, not the reader object

                        context.Response.ContentType = "application/json";
                        context.Response.Write(rowsJson);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Common.Common.HandleException("reading columns", ex, context);
            }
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
