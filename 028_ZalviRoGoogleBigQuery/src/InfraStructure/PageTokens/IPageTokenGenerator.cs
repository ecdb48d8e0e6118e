/*
 * Internal paging contracts: a request yields a sequence of responses, and each response yields
 * its rows of type TData.
 */
using System.CodeDom;
using System.Collections.Generic;
using Google.Apis.Bigquery.v2.Data;

namespace ZalviRo.Google.BigQuery.InfraStructure.PageTokens
{
    // TData is row type

    interface IRequest<out TResponse, TData> 
    {
        IEnumerable<IResponse<TData>> AsEnumerable();
    }

    interface IResponse<out TData> 
    {
        IEnumerable<TData> AsEnumerable();
    }

}
