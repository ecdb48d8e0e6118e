/*
 * Key for the service cache, holding a project id, a client id and a client secret. Its
 * EqualityComparer compares all three by value. For each comparison or hash it decodes the
 * SecureString to a plain string, and a finally block always passes that copy to Wipe.
 */
using ZalviRo.dordelix.Collections;
using ZalviRo.dordelix.Strings;
using System.Collections.Generic;
using System.Security;
using Ext = ZalviRo.dordelix.Strings.Extensions;
using g3BSO = ZalviRo.dordelix.Strings.WipeBehavior;

namespace ZalviRo.Google.BigQuery.Client.Caching {
  internal class BQServiceCacheKey {

    private string projectId;
    private string clientId;
    private SecureString clientSecret;

    public BQServiceCacheKey(string projectId, string clientId, SecureString clientSecret) {
      this.projectId = projectId;
      this.clientId = clientId;
      this.clientSecret = clientSecret;
    }

    public class EqualityComparer : IEqualityComparer<BQServiceCacheKey> {

      // http://stackoverflow.com/questions/497426/deciding-gethashcode-method-to-return-only-the-hashcode-of-one-property-or-xor

      public bool Equals(BQServiceCacheKey x, BQServiceCacheKey y) {

        if (object.ReferenceEquals(x, y)) {
          return true;
        }

        if ((x != null) && (y != null)) {

          // first test no security-related stuff...
          if ((x.projectId != y.projectId) || (x.clientId != y.clientId)) {
            return false;
          }

          // Reached only when both ids already match, so secrets are decoded only in that case.
          // Two keys with equal ids but different secrets return false from the string comparison
          // below.
          string ss1 = null;
          string ss2 = null;

          try {

            ss1 = x.clientSecret.ToNonSecureString();
            ss2 = y.clientSecret.ToNonSecureString();

            return ss1 == ss2;

          }
          finally {
            ss1.Wipe(g3BSO.SetAnyCharacter);
            ss2.Wipe(g3BSO.SetAnyCharacter);
          }

        }
        else {
          return false;
        }

      }

      /// <summary>
      /// XORs the three string hashes. Keys that are equal under Equals have the same three
      /// strings, so they get the same hash. The plain copy of the secret is again passed to Wipe
      /// in finally.
      /// </summary>
      public int GetHashCode(BQServiceCacheKey obj) {

        var hashCode = obj.projectId.GetHashCode() ^ obj.clientId.GetHashCode();
        string ss = null;

        try {

          ss = obj.clientSecret.ToNonSecureString();
          hashCode = hashCode ^ ss.GetHashCode();

        }
        finally {
          ss.Wipe(g3BSO.SetAnyCharacter);
        }

        return hashCode;

      }

    }
  }

}
