using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Threading;
using System.Web;
using PROJECTLib;
using ZalviRo.RENRINO.Vem.Client;

namespace DVBLL
{
    /// <summary>What a run of a menu item needs: who asks, where the output goes, in which format.</summary>
    public class DVAsyncProcessParam
    {
        public string VEMSubscriberID { get; set; }
        public string LeoCnxID { get; set; }
        /// <summary>The query string of the request (its parameter values travel in it, DVQS.GetParamKey).</summary>
        public string ProcessID { get; set; }
        public DVUser User { get; set; }
        public string Pwd { get; set; }
        public string MenuPath { get; set; }
        public string DestPath { get; set; }
        public DVOutputFormatInfo OutputFormat { get; set; }
        public string Sheet { get; set; }
        public string Cell { get; set; }
        public string CultureInfo { get; set; }
        public string D7CookieID { get; set; }
        public object ExtraData { get; set; }
        public bool bQueryMode { get; set; }
    }

    /// <summary>A run named by the query string alone (menu alias, shared folder, project, query name).</summary>
    public class DVAsyncProcessParamSendMode : DVAsyncProcessParam
    {
        public NameValueCollection QueryString { get; set; }
        public string OutFilename { get; set; }
    }

    /// <summary>A run of the engine: started on a worker thread, kept by the portal's cache under its user and process.</summary>
    public class DVAsyncProcessResult : DVAsyncResult
    {
        internal readonly List<DVAsyncResult> Waiters = new List<DVAsyncResult>();
        internal volatile bool CancelRequested;

        internal DVAsyncProcessResult(HttpContext context, AsyncCallback cb, DVAsyncProcessParam param)
            : base(context, cb, param.OutputFormat, param.ExtraData)
        {
            UserID = param.User.User;
            // the key the portal's cache keeps the run under (DWAsyncProcessCache: the query string cleaned up)
            ProcessID = DVQS.CleanupQS(HttpUtility.ParseQueryString(param.ProcessID ?? string.Empty)).ToString();
            StartTime = DateTime.Now;
            CookieID = param.D7CookieID;
        }

        public string UserID { get; private set; }
        public string ProcessID { get; private set; }
        public DateTime StartTime { get; private set; }
        public DateTime EndTime { get; private set; }

        internal void SetRunning() { Status = DVAsyncStatus.Running; }
        internal void SetCancelling() { if (!IsCompleted) Status = DVAsyncStatus.Cancelling; }

        internal void End(DVAsyncStatus status, string outputPath, Exception error)
        {
            EndTime = DateTime.Now;
            DVAsyncResult[] waiters;
            lock (Waiters)
            {
                Complete(status, outputPath, CookieID, error, false);
                waiters = Waiters.ToArray();
            }
            foreach (DVAsyncResult waiter in waiters)
                waiter.Complete(status, outputPath, CookieID, error, false);
        }
    }

    /// <summary>
    /// Runs the query of a report project for the portal: the export service (124's client over the
    /// engine) writes the query's rows in the output format asked, with the parameter values of the
    /// request, into a folder of its own under the destination path.
    /// </summary>
    public static class DVAsyncProcess
    {
        /// <summary>Runs the menu item (its project FileName and QueryName); values: the item's, then the request's.</summary>
        public static DVAsyncProcessResult BeginExecute(HttpContext context, AsyncCallback cb, DVMenuExeItem dvMenuExeItem, DVAsyncProcessParam param)
        {
            var values = new Dictionary<string, string>();
            foreach (DVParam p in dvMenuExeItem.Params)
                if (p.Value != null)
                    values[p.ParamName] = p.Value;
            AddValuesOfQS(values, HttpUtility.ParseQueryString(param.ProcessID ?? string.Empty));
            return Start(context, cb, param, dvMenuExeItem.FileName, dvMenuExeItem.QueryName, dvMenuExeItem.BuildOutFilename(), values);
        }

        /// <summary>Runs the query the query string names, in the shared folder of the user's menu.</summary>
        public static DVAsyncProcessResult BeginExecute(HttpContext context, AsyncCallback cb, DVAsyncProcessParamSendMode param)
        {
            NameValueCollection qs = param.QueryString;
            string project = null;
            DVMenu menu = param.User.DVMenus.FindByAlias(DVQS.GetMenuAlias(qs)) ?? param.User.DVMenus.FindByDescription(DVQS.GetMenuAlias(qs));
            int id;
            if (menu != null && int.TryParse(DVQS.GetMenuItemId(qs), out id))
            {
                var folder = menu.GetMenuItem(id) as DVMenuSharedFolderItem;
                if (folder != null)
                    project = folder.GetFullFilePath(DVQS.GetRelativePath(qs), true);
            }
            var values = new Dictionary<string, string>();
            AddValuesOfQS(values, qs);
            return Start(context, cb, param, project, DVQS.GetItemName(qs), param.OutFilename, values);
        }

        private static void AddValuesOfQS(Dictionary<string, string> values, NameValueCollection qs)
        {
            foreach (string key in qs.AllKeys)
                if (key != null && key.StartsWith(DVQS.ParamKeyPrefix))
                    values[key.Substring(DVQS.ParamKeyPrefix.Length)] = qs[key];
        }

        private static DVAsyncProcessResult Start(HttpContext context, AsyncCallback cb, DVAsyncProcessParam param, string project, string queryName, string outFilename, Dictionary<string, string> values)
        {
            var result = new DVAsyncProcessResult(context, cb, param);
            string format = param.OutputFormat.ExportFormat;
            ThreadPool.QueueUserWorkItem(_ =>
            {
                string work = Path.Combine(param.DestPath, Guid.NewGuid().ToString("N"));
                try
                {
                    result.SetRunning();
                    if (project == null || !File.Exists(project))
                        throw new FileNotFoundException(DVDocHelper.doc_error_file_not_found, project);
                    string output;
                    using (var vem = new VemExportHlp(new ParameterValueProvider(values), Path.Combine(work, "vem")))
                    {
                        string made = vem.ExportToOutput(param.User.User, project, d7projectItemType.d7prjItemQuery, queryName, format);
                        output = Path.Combine(work, outFilename + Path.GetExtension(made));
                        File.Move(made, output);
                    }
                    Directory.Delete(Path.Combine(work, "vem"), true);
                    if (result.CancelRequested)
                        result.End(DVAsyncStatus.Cancelled, null, null);
                    else
                        result.End(DVAsyncStatus.Ended, output, null);
                }
                catch (Exception ex)
                {
                    result.End(result.CancelRequested ? DVAsyncStatus.Cancelled : DVAsyncStatus.Error, null, ex);
                }
            });
            return result;
        }

        /// <summary>A result that completes with the run (a second request for the same run).</summary>
        public static DVAsyncResult BeginWaitOnProcess(HttpContext context, AsyncCallback cb, DVAsyncProcessResult process, object extraData)
        {
            var waiter = new DVWaitResult(context, cb, process.OutputFormat, extraData);
            lock (process.Waiters)
            {
                if (!process.IsCompleted)
                {
                    process.Waiters.Add(waiter);
                    return waiter;
                }
            }
            waiter.Complete(process.Status, process.OutputPath, process.CookieID, process.Error, true);
            return waiter;
        }

        /// <summary>Asks the run to stop; its outcome is dropped when the engine returns.</summary>
        public static void RequestCancel(DVAsyncProcessResult result)
        {
            if (result == null)
                return;
            result.CancelRequested = true;
            result.SetCancelling();
        }

        /// <summary>Stops the run and waits for the engine to return.</summary>
        public static void CancelExecute(DVAsyncProcessResult result)
        {
            if (result == null)
                return;
            RequestCancel(result);
            result.AsyncWaitHandle.WaitOne();
        }

        private class DVWaitResult : DVAsyncResult
        {
            public DVWaitResult(HttpContext context, AsyncCallback cb, DVOutputFormatInfo format, object extraData) : base(context, cb, format, extraData) { }
        }
    }
}
