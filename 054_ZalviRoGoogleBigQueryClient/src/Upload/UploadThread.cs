/*
 * Runs the background loop that decides when to call UploadService.UploadNow. Every 100 ms until
 * Stop sets the event, it copies the trigger set and, if any trigger reports an upload is due,
 * notifies listeners, uploads, notifies again with the outcome and stamps each copied trigger with
 * the current time. Triggers sit in a concurrent dictionary used as a set, so other threads can
 * add or remove them while the loop works on its copy. Stop and Dispose join Thread, which Create
 * assigns.
 */
using static ZalviRo.dordelix.IO.Streams;
using ZalviRo.dordelix.Misc;
using ZalviRo.Google.BigQuery.Schema;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using ZalviRo.Google.BigQuery;
using Google.Apis.Bigquery.v2;
using Google.Apis.Bigquery.v2.Data;
using ZalviRo.Google.BigQuery.InfraStructure;
using ZalviRo.Core.Win32;
using ZalviRo.Google.BigQuery.Client.Upload.Files;
using ZalviRo.Google.BigQuery.Client.Upload.QUAVEVIO;
using ZalviRo.Google.BigQuery.Client.Upload.Events;
using ZalviRo.Google.BigQuery.Client.Upload.Schedule;
using System.Collections.Concurrent;
using ZalviRo.dordelix.Strings;

namespace ZalviRo.Google.BigQuery.Client.Upload
{
   /// <summary>
   /// Encapsula un servicio que se encarga de controlar la subida de archivos a la tabla especificada, y de relanzarla
   /// en intervalos determinados, de manera de estar constantemente actualizando la 
   /// base de datos a través de los archivos subidos al directorio que es vigilado constantemente por
   /// el servicio.
   /// </summary>
   class UploadThread : IDisposable
   {      
      public class RunParameters
      {
         public RunParameters()
         {
         }
      }

      ManualResetEvent StopEvent = new ManualResetEvent(false);
      public Thread Thread { get; private set; }

      private UploadService uploadService;

      public static UploadThread Create(UploadService uploadService, 
         IUploadsShouldBePerformed trigger, bool start = true)
      {
         var changeFilesThread = new UploadThread(uploadService, trigger);
         var threadStart = new ParameterizedThreadStart(changeFilesThread.Run);
         changeFilesThread.Thread = new System.Threading.Thread(threadStart);
         if (uploadService.BQService.BigqueryServiceProvider is IBigqueryServiceProviderWithAuthorizationCode && 
            !Environment.UserInteractive)
         {
            // Must run before Start, because a thread's apartment state can't be changed once it
            // is running. STA is chosen only when the provider uses an authorization code and the
            // process is not interactive.
            changeFilesThread.Thread.SetApartmentState(ApartmentState.STA);
         }
         if (start)
         {
            changeFilesThread.Thread.Start(null);
         }
         return changeFilesThread;
      }

      /// <summary>
      /// Serves as a set of triggers, with every value stored as 0. TryAdd of a trigger that is
      /// already present leaves a single entry.
      /// </summary>
      private ConcurrentDictionary<IUploadsShouldBePerformed, int> triggers;
      public UploadThread(UploadService uploadService, 
         IUploadsShouldBePerformed trigger)
      {
         this.uploadService = uploadService;
         triggers = new ConcurrentDictionary<IUploadsShouldBePerformed, int>();
         triggers.TryAdd(trigger, 0);
      }

      internal void AddTrigger(IUploadsShouldBePerformed trigger)
      {
         triggers.TryAdd(trigger, 0);
      }

      internal void RemoveTrigger(IUploadsShouldBePerformed trigger)
      {
         int val;
         triggers.TryRemove(trigger, out val);
      }

      public void Stop(bool waitForThreadToEnd = true)
      {
         StopEvent.Set();
         if (waitForThreadToEnd)
         {
            Thread.Join();
         }
      }

      public void Run(object obj)
      {
         var parameters = (RunParameters)obj;
         // WaitOne returns true once StopEvent is set, which ends the loop. Stop therefore waits
         // for at most one 100 ms pause plus any upload already in progress.
         while (!StopEvent.WaitOne(100))
         {
            try
            {
               // Takes one copy for both the check and the stamping, so a trigger added during the
               // pass is neither checked nor stamped until the next pass.
               var triggersCopy = triggers.Keys.ToList();
               var now = DateTime.Now;
               bool expired = false;
               foreach (var trigger in triggersCopy)
               {
                  if (trigger.ShouldUploadNow())
                  {
                     expired = true;
                     break;
                  }
               }
               if (expired)
               {
                  // Stays true when UploadNow throws, so a failed run still resets the dates: with
                  // a 5-minute interval, a failure at 10:00 is retried after 10:05. It is false
                  // only when another upload was in progress, which leaves the triggers due for
                  // the next poll.
                  bool lastUploadDateCanBeSetted = true;
                  try
                  {
                     uploadService.NotifyUploadsBeingProcessed();
                     Kernel.OutputDebugString("MANAGE UPLOADS");
                     lastUploadDateCanBeSetted = uploadService.UploadNow();
                     uploadService.NotifyUploadsProcessed(null);
                  }
                  catch (Exception err)
                  {
                     uploadService.NotifyUploadsProcessed(err);
                  }
                  finally
                  {
                     if (lastUploadDateCanBeSetted)
                     {
                        foreach (var trigger in triggersCopy)
                        {
                           // Stamps each trigger with its own DateTime.Now reading.
                           trigger.SetLastUploadDate(DateTime.Now);
                        }
                     }
                  }
               }
            }
            catch (Exception err)
            {
               // Catches errors outside the upload itself, such as those from ShouldUploadNow, and
               // reports them so the loop keeps running.
               uploadService.NotifyUploadThreadEvent(UploadThreadState.InternalError, err);
            }
         }
      }

      public void Dispose()
      {
         Stop(true);
      }
   }
}
