/*
 * Wraps an entity provider with two time-limited caches: single entities by path and entity lists
 * by path. Each cache fetches from the wrapped provider on a miss and stores the result with a
 * 15-minute default TTL. EntitiesProvider attaches its caching provider to every entity it
 * returns, whether cached or fresh. It passes Split, MinLevel, MaxLevel and Dispose straight
 * through.
 */
using ZalviRo.Core.Collections.Generic;
using ZalviRo.TabularData.Metadata;
using System.Collections.Generic;
using System.Linq;

namespace ZalviRo.TabularData.Caching.Metadata
{
    class EntitiesCache : CacheWithMaxElements<string, EntitiesCacheValue>
    {
        public double EntityTTLInMinutes { get; set; }

        public EntitiesCache() {
            EntityTTLInMinutes = 15;
        }

        public IEntity LookupEntity(string path)
        {
            EntitiesCacheValue iw = Lookup(path);
            if (iw != null) return iw.Entity;
            else return null;
        }

        public IEntity FromPath(string path, IEntitiesProvider entitiesProvider)
        {
            // A miss and a cached null both come back as null here, so either leads to a new
            // fetch, whose result, null included, replaces the entry.
            IEntity entity = LookupEntity(path);
            if (entity == null)
            {
                entity = entitiesProvider.FromPath(path);
                this[path] = new EntitiesCacheValue(entity, EntityTTLInMinutes);
            }
            return entity;
        }
    }

    class EntitiesCacheValue : CacheExpiration<string, EntitiesCacheValue>
    {
        public IEntity Entity { get; set; }
        public EntitiesCacheValue(IEntity entity, double ttlInMinutes) : base(ttlInMinutes) => Entity = entity;

        /// <summary>
        /// The entry expires on its TTL or as soon as the cached entity reports itself dirty; the
        /// non-short-circuit | evaluates both sides.
        /// </summary>
        public override bool HasExpired()
        {
            // A cached null entity is only checked against its time to live.
            return base.HasExpired() | (Entity != null && Entity.IsDirty());
        }
    }

    class EntitiesListCache : Cache<string, EntitiesListCacheValue>
    {
        public double EntitiesListTTLInMinutes { get; set; }

        public EntitiesListCache(): base()
        {
            EntitiesListTTLInMinutes = 15;
        }

        IEnumerable<IEntity> LookupEntitiesList(string path)
        {
            EntitiesListCacheValue ic = Lookup(path);
            if (ic != null) return ic.Entities;
            else return null;
        }

        public IEnumerable<IEntity> GetEntities(string path, IEntitiesProvider entitiesProvider)
        {
            IEnumerable<IEntity> entities = LookupEntitiesList(path);
            if (entities == null)
            {
                // The provider's sequence is materialised into a list, so it is enumerated once
                // and the cached value can be enumerated repeatedly.
                List<IEntity> _entities = entitiesProvider.GetEntities(path).ToList();
                this[path] = new EntitiesListCacheValue(_entities, EntitiesListTTLInMinutes);
                entities = _entities;
            }
            return entities;
        }

    }

    class EntitiesListCacheValue : CacheExpiration<string, EntitiesCacheValue>
    {
        public IList<IEntity> Entities { get; set; }
        public EntitiesListCacheValue(IList<IEntity> entities, double ttlInMinutes) : base(ttlInMinutes) { Entities = entities; }
    }

    class EntitiesProvider : IEntitiesProvider, System.IDisposable, ICachingEntitiesProvider
    {
        EntitiesCache _entitiesCache = new EntitiesCache();
        EntitiesListCache _entitiesListCache = new EntitiesListCache();

        private Provider.Provider _provider;
        private IEntitiesProvider _entitiesProvider;

        public double EntityTTLInMinutes { get => _entitiesCache.EntityTTLInMinutes; set => _entitiesCache.EntityTTLInMinutes = value; }
        public double EntitiesListTTLInMinutes { get => _entitiesListCache.EntitiesListTTLInMinutes; set => _entitiesListCache.EntitiesListTTLInMinutes = value; }

        public EntitiesProvider(Provider.Provider provider, IEntitiesProvider entitiesProvider)
        {
            _provider = provider;
            _entitiesProvider = entitiesProvider;
        }

        public virtual IEntity FromPath(string path)
        {
            IEntity found = _entitiesCache.FromPath(path, _entitiesProvider);
            if (found == null) return null;
            // Entities are expected to implement ICacheableEntity. SetProvider runs on every call,
            // so entities served from cache also point at this caching provider.
            ICacheableEntity entity = found as ICacheableEntity;
            entity.SetProvider(_provider);
            return entity;
        }

        public virtual IEnumerable<IEntity> GetEntities(string path)
        {
            IEnumerable<IEntity> entities = _entitiesListCache.GetEntities(path, _entitiesProvider);
            // Every entity in the list, cached or fresh, gets this caching provider attached
            // before the list is returned.
            foreach (IEntity entity in entities)
            {
                ICacheableEntity ice = entity as ICacheableEntity;
                ice.SetProvider(_provider);
            }
            return entities;
        }

        public virtual string[] Split(string path)
        {
            return _entitiesProvider.Split(path);
        }

        public virtual int MinLevel { get => _entitiesProvider.MinLevel; }

        public virtual int MaxLevel { get => _entitiesProvider.MaxLevel; }

        /// <summary>
        /// Drops the cached list for the path so the next GetEntities call refetches it;
        /// single-entity entries are untouched.
        /// </summary>
        public void RemoveEntitiesListFromCache(string path)
        {
            _entitiesListCache.Remove(path);
        }

        public virtual void Dispose()
        {
            // Only the wrapped provider is disposed; the two caches are not cleared.
            _entitiesProvider.Dispose();
        }
    }
}
