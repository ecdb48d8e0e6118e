/*
 * Turns a BigQuery jobs list request into a lazy sequence of pages, running the same request again
 * with each next-page token until a page has no token or no jobs.
 */
using System.Collections.Generic;
using Google.Apis.Bigquery.v2;
using static Google.Apis.Bigquery.v2.Data.JobList;

namespace ZalviRo.Google.BigQuery.InfraStructure.PageTokens
{
    /// <summary>
    /// Automatically adjusts the pageToken to show all the data.
    /// </summary>
    class JobsRequest : IRequest<global::Google.Apis.Bigquery.v2.Data.JobList, JobsData>
    {
        private JobsResource.ListRequest lst;

        public JobsRequest(JobsResource.ListRequest lst)
        {
            this.lst = lst;
        }

        public IEnumerable<IResponse<JobsData>> AsEnumerable()
        {
            var lst2 = this.lst.Execute();
            while(lst2 != null)
            {
                // A page without Jobs ends the sequence before it is yielded, so an empty first
                // page gives an empty sequence.
                if (lst2.Jobs == null) yield break;
                yield return new JobsResponse(lst2);
                if (lst2.NextPageToken == null) yield break;
                // The token is stored on the shared request object, so a second enumeration starts
                // from the last page reached.
                this.lst.PageToken = lst2.NextPageToken;
                lst2 = this.lst.Execute();
            }
        }
    }
}
