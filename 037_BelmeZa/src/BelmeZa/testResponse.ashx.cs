/*
 * Writes the five-byte UTF-8 text hello as plain text by copying it from a memory stream to the
 * response output.
 */
using System;
using System.IO;
using System.Text;
using System.Web;

namespace BelmeZa
{
    public class testResponse : IHttpHandler
    {
        public void ProcessRequest(HttpContext context)
        {
            context.Response.ContentType = "text/plain";

            var resp = context.Response;

            var m = new MemoryStream();

            m.Write(Encoding.UTF8.GetBytes("hello"), 0, 5);

            // Without rewinding, CopyTo would start at the end and send nothing.
            m.Position = 0;

            m.CopyTo(resp.OutputStream);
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
