/*
 * Keeps pooled IBQService instances per key and hands each one to a single caller. Add appends to
 * the key's value, creating the value if it is missing, and Lookup takes the first service out.
 * Services whose BigqueryServiceProvider is not an IBigqueryServiceProviderWithAuthorizationCode
 * are not stored. Both methods run under lock(this), so two concurrent Adds cannot create two
 * values for one key.
 */
using ZalviRo.Core.Collections.Generic;
using ZalviRo.dordelix.Collections;

namespace ZalviRo.Google.BigQuery.Client.Caching {

  internal class BQInternalServiceCache : SynchronizedCache<BQServiceCacheKey, BQServiceCacheValue> {

    public BQInternalServiceCache() : base(new BQServiceCacheKey.EqualityComparer()) {
    }

    public void Add(BQServiceCacheKey key, IBQService bqService) {

      if (!(bqService.BigqueryServiceProvider is IBigqueryServiceProviderWithAuthorizationCode)) {
        return;
      }

      lock (this) {

        var val = base.Lookup(key);

        if (val == null) {
          val = new BQServiceCacheValue();
          Set(key, val);
        }

        val.Add(bqService);

      }

    }

    public IBQService Lookup(BQServiceCacheKey key) {

      IBQService retVal = null;

      lock (this) {

        var val = base.Lookup(key);

        if (val != null) {
          retVal = val.GetAndRemove();
        }

      }

      return retVal;

    }

  }

}
