/*
 * HTTP handler that returns the group aliases of the session's user as JSON. ProcessRequest hands
 * the work to WriteAliases and sends any exception to the shared handler with the label "running
 * query". WriteAliases sets the JSON content type, reads the user's groups from DWState, asks a
 * new ZalviroGroupsManagement for their aliases under a fixed company name, and writes the
 * serialized result.
 */
using System.Linq;
using System.Web;
using System.Web.SessionState;


using DVWEB.Common;

using ZalviRo.Core.Strings;
using ZalviRo.Newtonsoft.Json;
using ZalviRo.Driver.Interop.Secure;

namespace DVWEB.Ddi
{
    /// <summary>
    /// Summary description for Aliases
    /// </summary>
    public class Aliases : IHttpHandler, IReadOnlySessionState, IRequiresSessionState
    {
        public void ProcessRequest(HttpContext context)
        {
            try
            {
                WriteAliases(context);
            }
            catch (System.Exception ex)
            {
                Common.Common.HandleException("running query", ex, context);
            }
        }

        internal static void WriteAliases(HttpContext context)
        {
            context.Response.ContentType = "application/json";

            var whoami = context.User.Identity.Name;
            var currentUser = whoami?.Split('\\')?.Last();

            var currentUserGroups = DWState.DVUser.Groups;

            IGroupsManagement2 groupsManagement = new ZalviroGroupsManagement();
            var groupAliases = groupsManagement.GetGroupsAliases("__defaultZalviRoCompany", currentUserGroups);
            var output = groupAliases.ToJson(false);

            context.Response.Write(output);
        }

        public bool IsReusable
        {
            get
            {
                // Returning false makes ASP.NET create a new handler instance for each request.
                return false;
            }
        }
    }
}
