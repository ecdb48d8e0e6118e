/*
 * Runs a background thread that repeatedly asks the upload service to scan for new files until it
 * is stopped. Create builds the object and its thread and, by default, starts the thread. Stop
 * sets an event that ends the wait loop, and Dispose calls Stop and waits for the thread. A scan
 * failure is reported to the service as an InternalError event, and the loop keeps running.
 */
using ZalviRo.Google.BigQuery.Client.Upload.Events;
using System;
using System.Linq;
using System.Threading;

namespace ZalviRo.Google.BigQuery.Client.Upload
{
    class ScanNewFilesThread : IDisposable
    {
        UploadService uploadService;
        int scanIntervalInSeconds;
        public Thread Thread { get; private set; }

        public static ScanNewFilesThread Create(UploadService uploadService, bool start = true, int scanIntervalInSeconds = 10)
        {
            var res = new ScanNewFilesThread(uploadService, scanIntervalInSeconds);
            var ts = new ParameterizedThreadStart(res.Run);
            res.Thread = new Thread(ts);

            if (start) res.Thread.Start(null);
            return res;
        }
        /// <summary>
        /// Shared between Stop and Run: once it is set, the next WaitOne returns true and the loop
        /// exits.
        /// </summary>
        ManualResetEvent StopEvent = new ManualResetEvent(false);

        public ScanNewFilesThread(UploadService uploadService, int scanIntervalInSeconds)
        {
            this.uploadService = uploadService;
            this.scanIntervalInSeconds = scanIntervalInSeconds;
        }
        public void Stop(bool waitForThreadToEnd = true)
        {
            StopEvent.Set();
            // Join returns only after Run notices the event, which can be after a scan in progress
            // has finished.
            if (waitForThreadToEnd) Thread.Join();
        }
       
        public class RunParameters
        {

        }
        public void Run(object obj)
        {
            var p = ((RunParameters)obj);
            DateTime dateTimeToScan;
            int sleepTime;
            // An interval of zero pushes the due time to the year 9999, so the thread only idles
            // in 10-second waits and never scans.
            if (this.scanIntervalInSeconds == 0)
                dateTimeToScan = new DateTime(9999, 01, 01);
            else
            {
                // Setting the due time in the past makes the first wake-up scan immediately.
                dateTimeToScan = DateTime.Now.AddSeconds(-this.scanIntervalInSeconds);
            }

            sleepTime = this.scanIntervalInSeconds * 1000;
            if(sleepTime == 0) sleepTime = 10000;
      
            while (!StopEvent.WaitOne(sleepTime))
            {
                var dt = DateTime.Now;
                if (dt > dateTimeToScan)
                {
                    try
                    {
                        this.uploadService.ScanNewFilesNow();
                        // Even after a successful scan, the finally block still runs before
                        // continuing and sets the next due time.
                        continue;
                    }
                    catch (Exception ex)
                    {
                        uploadService.NotifyScanNewFilesThreadEvent(UploadThreadState.InternalError, ex);
                    }
                    finally
                    {
                        // The next due time is measured from when this pass started. With a
                        // 10-second interval and a 2-second scan, the next wait ends about 12
                        // seconds after dt, which is past dt+10, so it scans again.
                        dateTimeToScan = dt.AddSeconds(this.scanIntervalInSeconds);
                    }
                }


            }
        }

        public void Dispose()
        {
            
            Stop(true);
        }
    }
}
