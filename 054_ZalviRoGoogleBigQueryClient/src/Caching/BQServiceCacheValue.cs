/*
 * Holds the cached services for one key as a first-in, first-out list, with every operation under
 * lock(this). HasExpired answers true once every added service has been taken out.
 */
using ZalviRo.Core.Collections.Generic;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.Google.BigQuery.Client.Caching {

  internal class BQServiceCacheValue : ICacheExpiration {

    private List<IBQService> values = new List<IBQService>();

    public void Add(IBQService bqService) {
      lock (this) {
        values.Add(bqService);
      }
    }

    /// <summary>
    /// Takes the oldest entry. For example, after Add(a) and Add(b), successive calls return a,
    /// then b, then null.
    /// </summary>
    public IBQService GetAndRemove() {
      IBQService retVal = null;
      lock (this) {
        retVal = values.FirstOrDefault();
        if (retVal != null) {
          values.Remove(retVal);
        }
      }
      return retVal;
    }

    public bool HasExpired() {
      lock (this) {
        return values.Count == 0;
      }
    }
  }
}
