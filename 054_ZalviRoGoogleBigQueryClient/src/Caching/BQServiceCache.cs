/*
 * Public entry point that wraps the internal cache and builds a fresh key from project id, client
 * id and secret on every call. Keys match by content, so a Lookup whose SecureString is a
 * different instance holding the same secret still finds what Add stored.
 */
using System.Linq;
using System.Security;
using ZalviRo.dordelix.Collections;
using Ext = ZalviRo.dordelix.Strings.Extensions;
using g3BSO = ZalviRo.dordelix.Strings.WipeBehavior;

namespace ZalviRo.Google.BigQuery.Client.Caching {
  public class BQServiceCache : IBQServiceCache {

    private BQInternalServiceCache cache = new BQInternalServiceCache();

    public void Add(string projectId, string clientId, SecureString clientSecret, IBQService bqService) {
      cache.Add(new BQServiceCacheKey(projectId, clientId, clientSecret), bqService);
    }

    public IBQService Lookup(string projectId, string clientId, SecureString clientSecret) {
      return cache.Lookup(new BQServiceCacheKey(projectId, clientId, clientSecret));
    }

    public void Clear() {
      cache.Clear();
    }

  }

}
