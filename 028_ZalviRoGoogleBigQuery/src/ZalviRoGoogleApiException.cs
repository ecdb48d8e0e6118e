/*
 * Carries a BigQuery error as a job ErrorProto, a plain message, or JobErrors with a message.
 * Message is rebuilt on every read: the ErrorProto text with optional reason and debug lines when
 * present, otherwise the base message, and JobErrors appended when set.
 */
using System;
using Google.Apis.Bigquery.v2.Data;
using ZalviRo.Google.BigQuery.Jobs;

namespace ZalviRo.Google.BigQuery
{
    public class ZalviRoGoogleApiException : Exception
    {
        public ErrorProto ErrorResult { get; private set; }

        public JobErrors JobErrors { get; private set; }

        /// <summary>
        /// With a null message, Message falls back to the base class default text unless an
        /// ErrorResult is present.
        /// </summary>
        public ZalviRoGoogleApiException(Exception innerException = null)
            : base(null , innerException)
        {

        }

        public ZalviRoGoogleApiException(ErrorProto errorResult, Exception innerException = null)
            : base(null , innerException)
        {
            this.ErrorResult = errorResult;
        }
        public ZalviRoGoogleApiException(string errorMessage, Exception innerException = null)
            : base(errorMessage, innerException)
        {

        }
        public ZalviRoGoogleApiException(JobErrors jobErrors, string errorMessage, Exception innerException = null)
            : base(errorMessage, innerException)
        {
            this.JobErrors = jobErrors;
        }

        public virtual string GetMessage(bool full = true)
        {
            // Example: Message "Not found" with Reason "notFound" and no DebugInfo gives "Not
            // found" and "(reason:notFound)" on two lines.
            var msg = this.ErrorResult != null ? this.ErrorResult.Message + (!string.IsNullOrEmpty(this.ErrorResult.Reason) ? Environment.NewLine + "(reason:" + this.ErrorResult.Reason + ")" : string.Empty) + (!string.IsNullOrEmpty(this.ErrorResult.DebugInfo) ? Environment.NewLine + "(debug:" + this.ErrorResult.DebugInfo + ")" : string.Empty) : base.Message;
            if(full && this.JobErrors != null) msg = msg + Environment.NewLine + this.JobErrors.ToString();
            return msg;
        }

        /// <summary>
        /// Message always includes JobErrors; callers wanting the short text use GetMessage(false).
        /// </summary>
        public override string Message
        {
            get
            {
                return this.GetMessage(true);
            }
        }
    }
}
