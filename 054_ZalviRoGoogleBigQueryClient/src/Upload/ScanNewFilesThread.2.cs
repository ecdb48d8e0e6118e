using ZalviRo.Google.BigQuery.Client.Upload.Events;
using System;
using System.Threading;
using System.Linq;

namespace ZalviRo.Google.BigQuery.Client.Upload
{
   /// <summary>
   /// Encapsula un servicio que se encarga de escanear nuevos archivos no registrados en aquellos que se van subiendo en el directorio
   /// base, y de relanzarlo en intervalos determinados, de manera de estar constantemente actualizando la 
   /// base de datos a través de los archivos subidos al directorio.
   /// </summary>
   class ScanNewFilesThread : IDisposable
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

      public static ScanNewFilesThread Create(UploadService uploadService, bool start = true, 
         int scanIntervalInSeconds = 300)
      {
         var scanNewFilesThread = new ScanNewFilesThread(uploadService, scanIntervalInSeconds);
         var threadStart = new ParameterizedThreadStart(scanNewFilesThread.Run);
         scanNewFilesThread.Thread = new System.Threading.Thread(threadStart);
         if (start)
         {
            scanNewFilesThread.Thread.Start(null);
         }
         return scanNewFilesThread;
      }

      int scanIntervalInSeconds;
      public ScanNewFilesThread(UploadService uploadService, int scanIntervalInSeconds)
      {
         this.uploadService = uploadService;
         this.scanIntervalInSeconds = scanIntervalInSeconds;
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
         // The 100 ms wait makes the loop check for stop between passes.
         while (!StopEvent.WaitOne(100))
         {
            try
            {
               // The scan runs before the started event is raised, so the event reports a finished
               // scan.
               uploadService.ScanNewFilesNow();
               uploadService.NotifyScanNewFilesThreadEvent(UploadThreadState.ScanNewFilesProcessingStarted);
               // This inner loop runs at most once: it waits the full scan interval unless a stop
               // is signalled, then breaks either way.
               while (!StopEvent.WaitOne(scanIntervalInSeconds * 1000))
               {
                  break;
               }
            }
            catch (Exception err)
            {
               // Errors are reported and the loop keeps running, so one failed scan does not end
               // scanning.
               uploadService.NotifyScanNewFilesThreadEvent(UploadThreadState.ScanNewFilesInternalError, err);
            }
         }
      }

      public void Dispose()
      {
         // Dispose blocks until the thread ends, which can take up to one scan interval if called
         // during the wait.
         Stop(true);
      }
   }
}
