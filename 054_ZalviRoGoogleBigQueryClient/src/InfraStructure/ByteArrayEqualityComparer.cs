/*
 * Compares byte arrays by content so they can serve as dictionary keys, such as in the SHA-1 lock
 * map.
 */
using ZalviRo.dordelix.Collections;
using System.Collections.Generic;

namespace ZalviRo.Google.BigQuery.Client.InfraStructure {

  internal class ByteArrayEqualityComparer : IEqualityComparer<byte[]> {

    public bool Equals(byte[] x, byte[] y) {

      if (x == y) {
        return true;
      }

      if ((x == null) || (y == null)) {
        return false;
      }

      return Helper.AreArraysEqual(x, y);

    }

    /// <summary>
    /// XOR of all bytes, so the result is 0 to 255. For example, {1, 2, 3} gives 1^2=3, then 3^3=0,
    /// and byte order never changes the result.
    /// </summary>
    public int GetHashCode(byte[] obj) {

      int i = 0;
      for (int ctr = 0; ctr < obj.Length; ctr++) {
        i = i ^ obj[ctr];
      }

      return i;

    }

  }

}
