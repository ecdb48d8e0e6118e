/*
 * Reports managed heap size, forces a blocking collection of every generation, then reports the
 * size again with the current time so the two figures can be compared.
 */
using System;
using System.Web;
using System.Web.UI;

namespace BelmeZa
{
    public partial class GCCollect : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            var ctx = HttpContext.Current;

            Response.Write("allocated memory: <b>" + GC.GetTotalMemory(false).ToString() + "</b><br/>");

            GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced);

            Response.Write("Garbage Collected. " + DateTime.Now.ToString() + "<br/>");

            Response.Write("allocated memory: <b>" + GC.GetTotalMemory(false).ToString() + "</b><br/>");
        }
    }
}
