/*
 * A reference-counted ReaderWriterLock shared by all callers whose file name hashes alike. It
 * starts with one reference for its creator, and each AddRef needs a matching Dispose. The final
 * release removes the holder from its map.
 */
using System;
using System.Threading;

namespace ZalviRo.Google.BigQuery.Client.InfraStructure {
  internal class ReaderWriterLockHolder : IDisposable {

    private byte[] hash;
    private MapHashToReaderWriterLockHolder map;
    private volatile int RefCount = 1;
    private bool removedFromMap;

    public ReaderWriterLockHolder(byte[] hash, MapHashToReaderWriterLockHolder map) {
      this.hash = hash;
      this.map = map;
      Lock = new ReaderWriterLock();
    }

    public ReaderWriterLock Lock { get; private set; }

    internal int AddRef() {
      return Interlocked.Increment(ref RefCount);
    }

    internal int Release() {

      // Locks the map object, which is the same monitor GetLock uses. So no GetLock can find and
      // AddRef this holder between the count reaching zero and its removal.
      lock (map) {

        var i = Interlocked.Decrement(ref RefCount);

        if (i == 0) {
          removeFromMap();
        }

        return i;

      }
    }

    public void Dispose() {
      Release();
    }

    private void removeFromMap() {
      if (!removedFromMap) {
        map.ForgetLock(hash);
        removedFromMap = true;
      }
    }

  }

}
