/*
 * Builds a diagnostic page describing the request's identity. It lists the user name and
 * authentication type, the raw Authorization header with a protocol label, the process's Windows
 * user names, the resolved user and groups, and every server variable. All text is collected in a
 * buffer and written only in the finally block. Output is HTML or, when a $callback is supplied, a
 * JSONP call carrying that HTML in one property. An exception adds its message and stack trace to
 * the buffer, which is still written.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.UI;
using ZalviRo.Core.Win32;
using ZalviRo.Secure.ProdData;
using System.Security.Principal;
using Newtonsoft.Json.Linq;

namespace BelmeZa
{
    public partial class whoami : System.Web.UI.Page
    {
        /// <summary>
        /// Write returns the builder so calls can be chained, and the implicit conversion hands out
        /// the inner StringBuilder itself.
        /// </summary>
        private class MyStringBuilder
        {
            private StringBuilder _sb = new StringBuilder();

            public MyStringBuilder Write(string s)
            {
                _sb.Append(s);
                return this;
            }

            public static implicit operator StringBuilder(MyStringBuilder sb)
            {
                return sb._sb;
            }
        }


        private MyStringBuilder _response = new MyStringBuilder();

        protected void Page_Load(object sender, EventArgs e)
        {
            try
			{
				_response.Write("System.Web.HttpContext.Current.User.Identity.Name:<b>" + Utils.MyHTMLEncode(System.Web.HttpContext.Current.User.Identity.Name) + "</b><br/>");
				_response.Write("System.Web.HttpContext.Current.User.Identity.AuthenticationType:<b>" + Utils.MyHTMLEncode(System.Web.HttpContext.Current.User.Identity.AuthenticationType) + "</b><br/>");

				var auth = Request.ServerVariables["HTTP_Authorization"];
				_response.Write("Auth:<b>" + Utils.MyHTMLEncode(auth) + "</b><br/>");

				var len = auth?.Length ?? 0;

				// The label depends only on header length: above 1000 characters it says Kerberos,
				// otherwise NTLM, including length 0 when the header is absent.
				_response.Write("Protocol:<b>" + Utils.MyHTMLEncode((len > 1000) ? "Kerberos" : "NTLM") + "</b><br/>");

				_response.Write("typeof(System.Web.HttpContext.Current.User.Identity):<b>" + Utils.MyHTMLEncode(System.Web.HttpContext.Current.User.Identity.GetType().FullName) + "</b><hr/>");



				_response.Write("Environment.UserName:<b>" + Utils.MyHTMLEncode(Environment.UserName) + "</b><hr/>");

				_response.Write("System.Security.Principal.WindowsIdentity.GetCurrent().Name:<b>" + Utils.MyHTMLEncode(WindowsIdentity.GetCurrent().Name) + "</b><hr/>");

				// Unauthenticated callers are allowed here, so anonymous requests still produce a
				// user-and-groups value.
				var uag = HttpContext.Current.GetUserAndGroups(false, true);
				_response.Write("user and groups:<b>" + Utils.MyHTMLEncode(uag.ToString()) + "</b><br/>");
				foreach (var x in uag.Groups)
				{
					_response.Write(Utils.MyHTMLEncode(x) + "<br/>");
				}
				_response.Write("<hr/>");

				foreach (string var in Request.ServerVariables)
				{
					// These two variables repeat all headers in one string, so they are skipped.
					if (var == "ALL_HTTP" || var == "ALL_RAW")
					{
						continue;
					}
					_response.Write(var + ": ");
					_response.Write("<b>" + Utils.MyHTMLEncode(Request.ServerVariables[var]) + "</b><br/>");
				}
			}
			catch (Exception ex)
			{
				_response.Write("<hr/>EXCEPTION<br/><i>" + Utils.MyHTMLEncode(ex.Message) + "<br/>" + Utils.MyHTMLEncode(ex.StackTrace ?? "no stack trace") + "</i><hr/>");
				Kernel.OutputDebugString(ex.Message + Environment.NewLine + ex.StackTrace);
			}
			finally
			{
				var sb = (StringBuilder)_response;
				var callback = Request.QueryString["$callback"];
				if (string.IsNullOrWhiteSpace(callback))
                {
					Response.Write(sb.ToString());
				}
				else if (!Regex.IsMatch(callback, @"^[A-Za-z_$][A-Za-z0-9_$]*(\.[A-Za-z_$][A-Za-z0-9_$]*)*$"))
				{
					Response.Clear();
					Response.StatusCode = 400;
				}
				else
				{
					var j = new JObject
					        {
						        ["whoami"] = sb.ToString()
					        };

					var j1 = j.ToString();

					Response.Clear();
					Response.Write("/**/" + callback + "(");
					Response.Write(j1);
					Response.Write(")");
					// Response.End stops the page so nothing is written after the closing
					// parenthesis.
					Response.End();
				}
			}
        }
    }
}
