/*
 * Public contract for caching reusable services under a project id, client id and secret.
 */
using System.Security;

namespace ZalviRo.Google.BigQuery.Client.Caching {

  public interface IBQServiceCache {
    void Add(string projectId, string clientId, SecureString clientSecret, IBQService bqService);
    IBQService Lookup(string projectId, string clientId, SecureString clientSecret);
    void Clear();
  }

}
