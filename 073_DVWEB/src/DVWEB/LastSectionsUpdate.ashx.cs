/*
 * Returns the last tasks update time as JSON of the form {"LastUpdates":{"TasksSection":"…"}},
 * built by string concatenation from DVWEB.Global.LastTasksUpdate.
 */
using System.Web;

namespace DVWEB
{
    /// <summary>
    /// Summary description for Lastupdates
    /// </summary>
    public class LastSectionsUpdates : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            string LastUpdates;

            context.Response.Clear();
            context.Response.ContentType = "application/json";

            LastUpdates = "{ \"LastUpdates\" : { " ;
            // In a custom format string, "/" is replaced by the current culture's date separator,
            // so this text can differ from one culture to another.
            LastUpdates += "\"TasksSection\" : \"" + DVWEB.Global.LastTasksUpdate.ToString("yyyy/MM/dd HH:mm:ss") + "\"";
            LastUpdates += " } }";

            context.Response.Write(LastUpdates);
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
