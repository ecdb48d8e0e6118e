/*
 * Wraps one fetched page of the jobs list and yields its job entries in order, or nothing when
 * Jobs is null; JobsRequest creates one of these for each page.
 */
using System.Collections.Generic;
using Google.Apis.Bigquery.v2.Data;

namespace ZalviRo.Google.BigQuery.InfraStructure.PageTokens
{
    class JobsResponse : IResponse<JobList.JobsData>
    {
        private JobList lst2;

        public JobsResponse(JobList lst2)
        {
            this.lst2 = lst2;
        }

        public IEnumerable<JobList.JobsData> AsEnumerable()
        {
            if(lst2.Jobs != null)
            {
                foreach (var item in lst2.Jobs)
                {
                    yield return item;
                }
            }
        }
    }
}
