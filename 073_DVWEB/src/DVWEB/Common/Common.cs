using System;
using System.Web;

namespace DVWEB.Common
{
    /// <summary>What the JSON handlers (/Ddi/*.ashx) answer when their work fails: a server error with its message.</summary>
    public static class Common
    {
        public static void HandleException(string doing, Exception ex, HttpContext context)
        {
            context.Response.Clear();
            context.Response.StatusCode = 500;
            context.Response.ContentType = "text/plain";
            context.Response.Write("Error " + doing + ": " + ex.Message);
        }
    }
}
