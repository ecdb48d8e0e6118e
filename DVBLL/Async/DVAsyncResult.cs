using System;
using System.Collections.Generic;
using System.Threading;
using System.Web;

namespace DVBLL
{
    /// <summary>
    /// Where a run of the report engine stands. The portal's pages name the states in two ways
    /// (Running/Executing, Ended/Completed/ComputationCompleted, Cancelled/Canceled...): the names of a
    /// state share its value.
    /// </summary>
    public enum DVAsyncStatus
    {
        NotStarted = 0,
        Idle = NotStarted,
        Queued = 1,
        Running = 2,
        Executing = Running,
        Ended = 3,
        Completed = Ended,
        ComputationCompleted = Ended,
        Cancelling = 4,
        Canceling = Cancelling,
        Cancelled = 5,
        Canceled = Cancelled,
        Error = 6
    }

    /// <summary>
    /// The outcome of a request for an item of a menu: the file made (or found) in its output format, or
    /// the error. A result made at once (a file, a refusal) is complete when created; a run's result
    /// (DVAsyncProcessResult) completes when the engine ends.
    /// </summary>
    public class DVAsyncResult : IAsyncResult
    {
        private readonly AsyncCallback _cb;
        private readonly ManualResetEvent _done = new ManualResetEvent(false);
        private volatile bool _completed;

        protected DVAsyncResult(HttpContext context, AsyncCallback cb, DVOutputFormatInfo outputFormat, object extraData)
        {
            Context = context;
            _cb = cb;
            OutputFormat = outputFormat ?? new DVOutputFormatInfo();
            AsyncState = extraData;
            Status = DVAsyncStatus.Queued;
        }

        public HttpContext Context { get; private set; }
        public DVOutputFormatInfo OutputFormat { get; protected set; }
        public DVAsyncStatus Status { get; protected set; }
        public string OutputPath { get; protected set; }
        /// <summary>The engine's cookie the response sets again (null: none).</summary>
        public string CookieID { get; protected set; }
        public Exception Error { get; protected set; }

        public object AsyncState { get; private set; }
        public WaitHandle AsyncWaitHandle { get { return _done; } }
        public bool CompletedSynchronously { get; private set; }
        public bool IsCompleted { get { return _completed; } }

        /// <summary>The file at path, in its format.</summary>
        public static DVAsyncResult Create(HttpContext context, AsyncCallback cb, DVOutputFormatInfo outputFormat, string path, object extraData)
        {
            return Create(context, cb, outputFormat, path, null, extraData);
        }

        /// <summary>The file at path, and the engine's cookie to set again.</summary>
        public static DVAsyncResult Create(HttpContext context, AsyncCallback cb, DVOutputFormatInfo outputFormat, string path, string cookieID, object extraData)
        {
            var result = new DVAsyncResult(context, cb, outputFormat, extraData);
            result.Complete(DVAsyncStatus.Ended, path, cookieID, null, true);
            return result;
        }

        /// <summary>A refusal or failure, sent in the shape the format asks.</summary>
        public static DVAsyncResult Create(HttpContext context, AsyncCallback cb, DVOutputFormatInfo outputFormat, Exception error, object extraData)
        {
            var result = new DVAsyncResult(context, cb, outputFormat, extraData);
            result.Complete(DVAsyncStatus.Error, null, null, error, true);
            return result;
        }

        /// <summary>Ends the request: sets the outcome, wakes the waiters, calls the handler's callback.</summary>
        protected internal void Complete(DVAsyncStatus status, string outputPath, string cookieID, Exception error, bool synchronously)
        {
            Status = status;
            OutputPath = outputPath;
            CookieID = cookieID;
            Error = error;
            CompletedSynchronously = synchronously;
            _completed = true;
            _done.Set();
            if (_cb != null)
                _cb(this);
        }
    }
}
