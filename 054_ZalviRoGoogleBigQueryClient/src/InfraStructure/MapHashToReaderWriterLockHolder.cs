/*
 * Hands out one shared reader-writer lock per file name, keyed by the SHA-1 of the name's UTF-8
 * bytes. GetLock returns the existing holder with one more reference, or creates a new one.
 * Holders remove themselves through ForgetLock when their last reference is released.
 */
using ZalviRo.dordelix.Strings;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace ZalviRo.Google.BigQuery.Client.InfraStructure {
  internal class MapHashToReaderWriterLockHolder {

    /// <summary>
    /// Returned for a null name instead of a hash, so every null name maps to this one shared
    /// entry.
    /// </summary>
    private static byte[] nullSHA1 = new byte[20];
    private static Encoding enc = Encoding.UTF8;

    private Dictionary<byte[], ReaderWriterLockHolder> map =
      new Dictionary<byte[], ReaderWriterLockHolder>(
        new ByteArrayEqualityComparer()
      );

    public ReaderWriterLockHolder GetLock(string fileName) {
      // The hash is computed before taking the lock, which keeps the locked section short. Names
      // that differ only in letter case give different bytes and so get separate locks.
      var hash = Sha1(fileName);

      ReaderWriterLockHolder rwlh;

      lock (this) {
        if (map.TryGetValue(hash, out rwlh)) {
          rwlh.AddRef();
        }
        else {
          rwlh = new ReaderWriterLockHolder(hash, this);
          map[hash] = rwlh;
        }
      }

      return rwlh;

    }

    internal void ForgetLock(byte[] hash) {
      lock (this) {
        map.Remove(hash);
      }
    }

    private static byte[] Sha1(string s) {

      if (s == null) {
        return nullSHA1;
      }

      var bytes = enc.GetBytes(s);

      using (var shaProvider = new SHA1CryptoServiceProvider()) {
        return shaProvider.ComputeHash(bytes);
      }

    }

  }

}
