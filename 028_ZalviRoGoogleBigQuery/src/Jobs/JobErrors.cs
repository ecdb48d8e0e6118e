using System;
using System.Collections.Generic;
using System.Linq;
using Google.Apis.Bigquery.v2.Data;

namespace ZalviRo.Google.BigQuery.Jobs
{
    /// <summary>
    /// The errors a job reported, kept in the jobs table's JobErrors column and carried by
    /// ZalviRoGoogleApiException.
    /// </summary>
    public class JobErrors
    {
        public IList<ErrorProto> Errors { get; set; }

        public static JobErrors FromErrorProtoList(IList<ErrorProto> errors)
        {
            return new JobErrors { Errors = errors == null ? null : errors.ToList() };
        }

        /// <summary>
        /// One text per error: its message, then its reason and location when known.
        /// </summary>
        public IList<string> ToStringList()
        {
            if (Errors == null) return new List<string>();
            return Errors.Select(e => e.Message
                + (string.IsNullOrEmpty(e.Reason) ? string.Empty : " (reason:" + e.Reason + ")")
                + (string.IsNullOrEmpty(e.Location) ? string.Empty : " (location:" + e.Location + ")")).ToList();
        }

        public override string ToString()
        {
            return string.Join(Environment.NewLine, ToStringList());
        }
    }
}
