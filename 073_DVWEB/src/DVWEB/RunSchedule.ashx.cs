/*
 * Starts a named schedule on demand and answers with a small JSON status. The schedule name comes
 * from the query string, and the query entries left after DVQS.PurgeQS become forced parameter
 * values for DWTasks.TaskManager.RunScheduleWithForcedParamValues. Any message in strStatus is
 * returned in place of OK: a missing name, an unknown schedule, or an exception's text.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Collections.Specialized;
using DVBLL;

namespace DVWEB
{
    /// <summary>
    /// Summary description for RunSchedule
    /// </summary>
    public class Tasks_RunSchedule : IHttpHandler, System.Web.SessionState.IRequiresSessionState
    {


        public void ProcessRequest(HttpContext context)
        {

            string strStatus = string.Empty;

            try
            {
                if (DVQS.GetScheduleName(context.Request.QueryString) != null)
                {
                    string scheduleName = DVQS.GetScheduleName(context.Request.QueryString);
                    // A null grid schedule item yields the no-run-permission message, and the
                    // schedule is not run.
                    if (DWTasks.GetGridScheduleItem(scheduleName) != null)
                    {
                        NameValueCollection qs = DVQS.PurgeQS(context.Request.QueryString);
                        List<DVTaskParam> parameters = new List<DVTaskParam>();
                        // NameValueCollection joins the values of a repeated key with commas, so
                        // ?p=1&p=2 forwards p as "1,2".
                        foreach(string key in qs.AllKeys){
                            DVTaskParam dVTaskParam = new DVTaskParam();
                            dVTaskParam.Name = key;
                            dVTaskParam.Value = qs[key];
                            parameters.Add(dVTaskParam);
                        }

                        DWTasks.TaskManager.RunScheduleWithForcedParamValues(scheduleName, parameters);
                        
                    }
                    else
                    {
                        strStatus = Resources.Tasks.Error_ScheduleName_NoRunPermission;
                    }
                }
                else
                {
                    strStatus = Resources.Tasks.Error_ScheduleName_Missing;
                }
            }
            catch (Exception ex)
            {
                strStatus = ex.Message;
                
            }

            context.Response.Clear();
            context.Response.ContentType = "application/json";

            // An empty status means success. Messages are escaped with JavaScriptStringEncode so
            // that quotes or backslashes keep the JSON valid.
            if (strStatus.Length > 0)
            {
                context.Response.Write("{ \"ZalviRo\" : { \"Status\" : \"" + HttpUtility.JavaScriptStringEncode(strStatus) + "\" } }" );
            }
            else
            {
                context.Response.Write("{ \"ZalviRo\" : { \"Status\" : \"OK\" } }");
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
