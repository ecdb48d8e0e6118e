/*
 * Flattens the pages of an IRequest into one lazy sequence of items, stopping after maxRows items.
 */
using System.Collections.Generic;

namespace ZalviRo.Google.InfraStructure.PageTokens
{
  public class PageTokenWrapperHlp<TResponse, TData>
  {
    private IRequest<TResponse, TData> iRequest;
    private int maxRows;

    public PageTokenWrapperHlp(IRequest<TResponse, TData> iRequest, int maxRows = int.MaxValue)
    {
      this.iRequest = iRequest;
      this.maxRows = maxRows;
    }

    public IEnumerable<TData> AsEnumerable()
    {
      int count = 0;
      foreach (IResponse<TData> p in iRequest.AsEnumerable())
      {
        foreach (TData packageAccount in p.AsEnumerable())
        {
          // The count is tested before it is incremented. With maxRows 2, items 0 and 1 are
          // yielded and the third ends the loop; 0 yields nothing.
          if (count++ >= maxRows)
            yield break;
          yield return packageAccount;
        }
      }
    }
  }
}
