/*
 * Serves a query request asynchronously. It copies the query string, tags it with Atom, Google
 * DataTable or WebQuery output, then passes it to Menus_QueryImpl's InternalBegin and InternalEnd.
 */
using System;
using System.Web;
using System.Web.SessionState;
using System.Data.Odbc;
using System.Collections.Specialized;
using DateTime = System.DateTime;
using String = System.String;
using System.Security.Principal;

using DVBLL;

namespace DVWEB
{
	public class WebQuery : IHttpAsyncHandler, IReadOnlySessionState
	{

		#region Cylator Web helpers

		/// <summary>
		/// Empty, because ASP.NET drives an async handler through the Begin and End pair.
		/// </summary>
		public void ProcessRequest(HttpContext context)
		{ 
		}

		/// <summary>
		/// Returning false makes ASP.NET create a new handler for each request.
		/// </summary>
		public bool IsReusable
		{
			get { return false; }
		}

		public IAsyncResult BeginProcessRequest(HttpContext context, AsyncCallback cb, object extraData)
		{
			// Request.QueryString is read-only, so it is re-parsed into a writable copy for
			// SetFormat.
			NameValueCollection queryString = HttpUtility.ParseQueryString(context.Request.QueryString.ToString());

			// Atom is checked first, so a request with both flags set to "1" is served as Atom.
			if (DVQS.GetAtomFeed(context.Request.QueryString) == "1")
			{
				DVQS.SetFormat(queryString, DVOutputFormatInfo.Atom);
			}
			else if (DVQS.GetGoogleDataTable(context.Request.QueryString) == "1")
			{
				DVQS.SetFormat(queryString, DVOutputFormatInfo.GoogleDataTable);
			}
			else
			{
				DVQS.SetFormat(queryString, DVOutputFormatInfo.WebQuery);
			}

			return Menus_QueryImpl.InternalBegin(context, queryString, cb, extraData);
		}

		public void EndProcessRequest(IAsyncResult result)
		{
			Menus_QueryImpl.InternalEnd(result);
		}

		#endregion Cylator Web helpers
	}
}
