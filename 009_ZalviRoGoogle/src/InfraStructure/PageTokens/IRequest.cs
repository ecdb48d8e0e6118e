/*
 * Yields a request's response pages, one IResponse per page.
 */
using System.Collections.Generic;
namespace ZalviRo.Google.InfraStructure.PageTokens
{
  public interface IRequest<TResponse, TData>
  {
    IEnumerable<IResponse<TData>> AsEnumerable();
  }
}
