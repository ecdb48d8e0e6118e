/*
 * Runs a named schedule from a plain HTTP request and answers with a small JSON status object. The
 * schedule name comes from the query string and is resolved with DWTasks.GetGridScheduleItem; the
 * rest of the purged query string becomes forced parameter values for DVTaskManager.
 */
using System;
using System.Web;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web.SessionState;

namespace DVWEB
{
	public class Tasks_RunSchedule : IHttpHandler, IRequiresSessionState
	{
		public void ProcessRequest(HttpContext context)
		{
			// An empty string means success; each failing branch stores a message here, and that
			// message becomes the JSON status instead of "OK".
			String error = String.Empty;
			try
			{
				// verify schedule_name mandatory QS param
				if (DVBLL.DVQS.GetScheduleName(context.Request.QueryString) != null)
				{
					// verify schedule_name find, with current user owner
					String scheduleName = DVBLL.DVQS.GetScheduleName(context.Request.QueryString);

					ScheduleItem si = DWTasks.GetGridScheduleItem(scheduleName);
					if (si != null)
					{
						NameValueCollection nv = DVBLL.DVQS.PurgeQS(context.Request.QueryString);
						List<DVBLL.DVTaskParam> paramValues = new List<DVBLL.DVTaskParam>();

						// Every key left after PurgeQS becomes one DVTaskParam, so a query string
						// such as "a=1&b=2" yields the pairs (a, 1) and (b, 2).
						foreach (String name in nv.AllKeys)
						{
							DVBLL.DVTaskParam dvTaskParam = new DVBLL.DVTaskParam();
							dvTaskParam.Name = name;
							dvTaskParam.Value = (String)nv[name];

							paramValues.Add(dvTaskParam);
						}

						DVBLL.DVTaskManager dvTaskManager = DWTasks.TaskManager;
						dvTaskManager.RunScheduleWithForcedParamValues(scheduleName, paramValues);
					}
					else
					{
						error = Resources.Tasks.Error_ScheduleName_NoRunPermission;
					}
				}
				else
				{
					error = Resources.Tasks.Error_ScheduleName_Missing;
				}
			}
			catch (Exception ex)
			{
				// Any exception from the lookup or the run is reported as the status text, not as
				// an HTTP error.
				error = ex.Message;
			}

			context.Response.Clear();
			context.Response.ContentType = "application/json";
			
			if (error.Length > 0)
			{
				// JavaScriptStringEncode escapes quotes and backslashes so that the message cannot
				// break the hand-built JSON literal.
				context.Response.Write("{ \"ZalviRo\" : { \"Status\" : \"" + HttpUtility.JavaScriptStringEncode(error) + "\" } }");

				return;
			}
			
			context.Response.Write("{ \"ZalviRo\" : { \"Status\" : \"OK\" } }");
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
