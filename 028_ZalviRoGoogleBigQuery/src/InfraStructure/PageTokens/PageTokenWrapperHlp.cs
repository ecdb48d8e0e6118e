/*
 * Flattens a paged request into one lazy sequence of items across all pages and stops after
 * maxRows items. Pages are fetched only when enumeration reaches them.
 */
using System.Collections.Generic;

namespace ZalviRo.Google.BigQuery.InfraStructure.PageTokens
{
    class PageTokenWrapperHlp<TResponse, TData>
    {
        private IRequest<TResponse, TData> iRequest;
        private int maxRows;

        public PageTokenWrapperHlp(IRequest<TResponse,TData> iRequest, int maxRows = int.MaxValue)
        {
            this.iRequest = iRequest;
            this.maxRows = maxRows;
        }

        public IEnumerable<TData> AsEnumerable()
        {
            int count = 0;
            foreach (IResponse<TData> page in this.iRequest.AsEnumerable())
            {
                foreach (var row in page.AsEnumerable())
                {
                    // The counter is raised before the test, so a maxRows of 3 yields items 1 to 3
                    // and stops at the fourth without yielding it; a value of 0 or less yields
                    // nothing.
                    if (++count > maxRows)
                    {
                        yield break;
                    }
                    yield return row;
                }

            }
        }
    }
}
