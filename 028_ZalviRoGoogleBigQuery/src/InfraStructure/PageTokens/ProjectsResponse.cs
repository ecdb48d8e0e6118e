/*
 * Wraps one fetched page of the projects list and yields its project entries in order, or nothing
 * when Projects is null; ProjectsRequest creates one for each page.
 */
using System.Collections.Generic;
using Google.Apis.Bigquery.v2.Data;

namespace ZalviRo.Google.BigQuery.InfraStructure.PageTokens
{
    class ProjectsResponse : IResponse<ProjectList.ProjectsData>
    {
        private ProjectList lst2;

        public ProjectsResponse(ProjectList lst2)
        {
            this.lst2 = lst2;
        }

        public IEnumerable<ProjectList.ProjectsData> AsEnumerable()
        {
            if(lst2.Projects != null)
            {
                foreach (var item in lst2.Projects)
                {
                    yield return item;
                }
            }
        }
    }
}
