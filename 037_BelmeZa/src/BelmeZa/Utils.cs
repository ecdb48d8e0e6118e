/*
 * Helpers for writing HTTP responses. They cover header additions that can skip duplicates,
 * content-type presets that share no-cache and data service version headers, and HTML encoding for
 * display text. They also build browser-specific download file names and send a file from disk
 * with matching length and disposition headers.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Web;
using ZalviRo.Core.Win32;

namespace BelmeZa
{
	public static class Utils
	{
		internal static void AddHeader(this HttpResponse response, string name, string value, bool tryAvoidDuplicates)
		{
			// Existing headers can only be read under the integrated pipeline, so duplicate
			// avoidance applies only there; in classic mode the header is always added.
			if (tryAvoidDuplicates && HttpRuntime.UsingIntegratedPipeline && !string.IsNullOrWhiteSpace(response.Headers[name]))
			{
				return;
			}

			response.AddHeader(name, value);
		}

		internal static bool TryRemoveHeader(this HttpResponse response, string name)
		{
			if (!HttpRuntime.UsingIntegratedPipeline)
			{
				return false;
			}

			response.Headers.Remove(name);

			return true;
		}

		internal static string MyHTMLEncode(string s, string defaultStringForNull = "(null)")
		{
			if (s == null)
			{
				s = defaultStringForNull;
			}

			// For example null gives (null), and a b, a Windows line break, then c becomes
			// a&nbsp;b<br/>c; a lone \n is left as is.
			return HttpUtility.HtmlEncode(s).Replace(Environment.NewLine, "<br/>").Replace(" ", "&nbsp;");
		}

		internal static string GetContentDispositionFileName(HttpContext context, string filename)
		{
			// IE 7.0 and 8.0 get a percent-encoded plain filename and Safari the raw name. Every
			// other browser, including other IE versions, gets the UTF-8 extended form, e.g. my
			// file.xml gives filename*=UTF-8''my%20file.xml.
			if (context.Request.Browser.Browser == "IE")
			{
				if ((context.Request.Browser.Version == "7.0") || (context.Request.Browser.Version == "8.0"))
				{
					return "filename=" + Uri.EscapeDataString(filename);
				}
			}
			else if (context.Request.Browser.Browser == "Safari")
			{
				return "filename=" + filename;
			}

			// "modern" RFC 6266 or 5987 encoding.
			return "filename*=UTF-8''" + Uri.EscapeDataString(filename);
		}

		internal static void AddHeaders(HttpContext context, string contentType, string filePath = null)
		{
			// Configure the headers:
			AddHeader(context.Response, "Cache-Control", "no-cache", true);
			AddHeader(context.Response, "Pragma", "no-cache", true);
			AddHeader(context.Response, "Expires", "Thu, 01 Dec 1994 16:00:00 GMT", true);

			context.Response.ContentType = contentType;
			AddHeader(context.Response, "DataServiceVersion", "3.0", true);

			if (filePath != null)
			{
				var fi = new FileInfo(filePath);

				// FileInfo.Length throws if the file does not exist, so a missing file fails here
				// before anything is transmitted.
				AddHeader(context.Response, "Content-length", fi.Length.ToString(), true);
				AddHeader(context.Response, "Content-Disposition", GetContentDispositionFileName(context, fi.Name), true);
			}
		}

		internal static void AddJsonHeaders(HttpContext context)
		{
			AddHeaders(context, "application/json; charset=utf-8");
		}

		internal static void AddXmlHeaders(HttpContext context)
		{
			AddHeaders(context, "application/xml; charset=utf-8");
		}

		internal static void AddAtomHeaders(HttpContext context, bool feed = false)
		{
			// DataServiceVersion: 3.0
			// Content-Type: application/atom+xml;type=feed;charset=utf-8

			AddHeaders(context,
					   feed ?
					   "application/atom+xml;type=feed;charset=utf-8" :
					   "application/atom+xml; charset=utf-8");
		}

		internal static void AddJavaScriptHeaders(HttpContext context)
		{
			AddHeaders(context, "text/javascript; charset=utf-8");
		}

		internal static void SendFile(HttpContext context, string fileName, string contentType)
		{
			string path;
			if (Path.IsPathRooted(fileName))
			{
				path = fileName;
			}
			else
			{
				// Relative names resolve against the application root.
				path = context.Server.MapPath(@"~/");
				path = Path.Combine(path, fileName);
			}

			AddHeaders(context, contentType, path);

			context.Response.TransmitFile(path);
			context.Response.Flush();
		}
	}
}
