/*
 * Holds a reference on a cache catalog row for the lifetime of an object. The constructor adds the
 * reference through TDC_AddRemoveReference with release false. Disposal releases it with release
 * true, using a fresh context taken from the cache, and the finalizer releases it too if Dispose
 * was never called.
 */
using System;

namespace ZalviRo.TabularData.OrmCache.Infrastructure
{
    internal class AddRemoveReference : IDisposable
    {
        private int _ID;
        private Cache _cache;
        private bool _disposed = false;


        public AddRemoveReference(Cache cache, ZalviRoWebServicesEntities context, int id)
        {
            _cache = cache;

            context.TDC_AddRemoveReference(id, false);

            _ID = id;
        }


        ~AddRemoveReference()
        {
            this.Dispose(false);
        }

        public static AddRemoveReference AddReference(Cache cache, ZalviRoWebServicesEntities context, CacheCatalog cc)
        {
            return new AddRemoveReference(cache, context, cc.ID);
        }

        public void Dispose()
        {
            this.Dispose(true);
        }

        /// <summary>
        /// If the release fails during an explicit Dispose, _disposed is cleared again so a later
        /// call can retry. On the finalizer path the failure is dropped and the flag stays set.
        /// </summary>
        private void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                _disposed = true;

                try
                {
                    using (ZalviRoWebServicesEntities context = _cache.GetContext(false))
                    {
                        context.TDC_AddRemoveReference(_ID, true);
                    }
                }
                catch (Exception)
                {
                    if (disposing)
                        _disposed = false;
                }
            }
        }
    }
}
