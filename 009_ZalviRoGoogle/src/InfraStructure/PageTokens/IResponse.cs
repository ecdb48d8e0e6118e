/*
 * Exposes the data items contained in one response page.
 */
using System.Collections.Generic;
namespace ZalviRo.Google.InfraStructure.PageTokens
{
  public interface IResponse<TData>
  {
    IEnumerable<TData> AsEnumerable();
  }
}
