/*
 * Turns a BigQuery projects list request into a lazy sequence of pages, running the same request
 * again with each next-page token until a page has no token or no projects.
 */
using System.Collections.Generic;
using Google.Apis.Bigquery.v2;
using static Google.Apis.Bigquery.v2.Data.ProjectList;

namespace ZalviRo.Google.BigQuery.InfraStructure.PageTokens
{
    class ProjectsRequest : IRequest<global::Google.Apis.Bigquery.v2.Data.ProjectList, ProjectsData>
    {
        private ProjectsResource.ListRequest lst;

        public ProjectsRequest(ProjectsResource.ListRequest lst)
        {
            this.lst = lst;
        }

        public IEnumerable<IResponse<ProjectsData>> AsEnumerable()
        {
            var lst2 = this.lst.Execute();
            while(lst2 != null)
            {
                if (lst2.Projects == null) yield break;
                yield return new ProjectsResponse(lst2);
                // A missing NextPageToken marks the last page; otherwise the token is stored on
                // the request before the next Execute.
                if (lst2.NextPageToken == null) yield break;
                this.lst.PageToken = lst2.NextPageToken;
                lst2 = this.lst.Execute();
            }
        }
    }
}
