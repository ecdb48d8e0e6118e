/*
 * Caches an entity's field list by path. For parameter entities it prepends four special fields
 * that carry caching options: caching mode, scope, indexes and synonym. Each special field is
 * cloned from a static template and bound to the requesting entity. InternalGetFields and
 * GetFields share the same cache, so a list built by either serves the other for the same path.
 * Entries expire after the TTL or when the entity turns dirty.
 */
using ZalviRo.Core.Collections.Generic;
using ZalviRo.Data;
using ZalviRo.TabularData.Metadata;
using ZalviRo.TabularData.OrmCache;
using System;
using System.Collections.Generic;
using System.Linq;
using Cache = ZalviRo.Core.Collections.Generic.Cache<string, ZalviRo.TabularData.Caching.Metadata.FieldInfoCacheValue>;

namespace ZalviRo.TabularData.Caching.Metadata
{
    class FieldInfoCache : CacheWithMaxElements<string, FieldInfoCacheValue>
    {
        /// <summary>
        /// These names match the keys that Common reads and removes from parameter values.
        /// </summary>
        public const string CachingFieldName = "<caching>";
        public const string ScopeFieldName = "<scope>";
        public const string IndexFieldName = "<index>";
        public const string SynonymFieldName = "<synonym>";

        IEntitiesProvider _entitiesProvider;
        Provider.ICachingProvider _provider;

        public double FieldInfoTTLInMinutes { get; set; }

        /// <summary>
        /// This is a template only; GetCachingField clones it so each entity gets its own instance
        /// with Entity set.
        /// </summary>
        static CachingFieldInfo _cachingField = new CachingFieldInfo() { Name = Helper.AddDelimiter(CachingFieldName), Type = typeof(string), Length = 32, Nullable = true, Comment = "Caching mode: ON or empty (default): use or update cache, OFF: do not use cache, <positive integer>: update cache if needed and keep for <integer> minutes, <negative integer>: always update cache, permanent: always update cache, keep 10 years." };
        public static FieldInfo GetCachingField(IEntity entity)
        {
            // Cloned so that setting Entity does not alter the shared static template.
            FieldInfo fi = _cachingField.Clone<CachingFieldInfo>();
            fi.Entity = entity;
            return fi;
        }

        static ScopeFieldInfo _scopeField = new ScopeFieldInfo() { Name = Helper.AddDelimiter(ScopeFieldName), Type = typeof(string), Length = 32, Nullable = true, Comment = "Caching scope: Empty: by user or for all users (chosen by cache rules), User: by user, Global: for all users, Memory: in memory for current session only." };
        public static FieldInfo GetScopeField(IEntity entity)
        {
            FieldInfo fi = _scopeField.Clone<ScopeFieldInfo>();
            fi.Entity = entity;
            return fi;
        }

        static IndexFieldInfo _indexField = new IndexFieldInfo() { Name = Helper.AddDelimiter(IndexFieldName), Type = typeof(string), Length = 4000, Nullable = true, Comment = "Indexes: list of IX(IndexName, <fields>) = Index or UKC(IndexName, <fields>) = Unique Index; e.g.: IX(Index1, ID); UKC(UniqueIndex1, \"Field1\");" };
        public static FieldInfo GetIndexField(IEntity entity)
        {
            FieldInfo fi = _indexField.Clone<IndexFieldInfo>();
            fi.Entity = entity;
            return fi;
        }

        static SynonymFieldInfo _synonymField = new SynonymFieldInfo() { Name = Helper.AddDelimiter(SynonymFieldName), Type = typeof(string), Length = 256, Nullable = true, Comment = "Synonym for the data table stored in the database." };
        public static FieldInfo GetSynonymField(IEntity entity)
        {
            FieldInfo fi = _synonymField.Clone<SynonymFieldInfo>();
            fi.Entity = entity;
            return fi;
        }

        public FieldInfoCache(Provider.ICachingProvider provider, IEntitiesProvider entitiesProvider)
        {
            FieldInfoTTLInMinutes = 15;
            _provider = provider;
            _entitiesProvider = entitiesProvider;
        }

        public IFieldInfo[] LookupFieldInfo(string path)
        {
            FieldInfoCacheValue pifi = Lookup(path);
            if (pifi != null) return pifi.Fields;
            else return null;
        }

        public IFieldInfo[] InternalGetFields(IEntity entity, IFieldInfoProvider fieldInfoProvider)
        {
            string path = entity.Path;
            IFieldInfo[] fields = LookupFieldInfo(path);
            if (fields == null)
            {
                // Copied into a list so the special fields can be inserted.
                IList<IFieldInfo> ilfi = fieldInfoProvider.InternalGetFields(entity).ToList();
                if (entity is IParametersEntity)
                {
                    // Add special field
                    ilfi.Insert(0, GetSynonymField(entity));
                    ilfi.Insert(0, GetIndexField(entity));
                    ilfi.Insert(0, GetScopeField(entity));
                    // Each Insert goes to index 0, so the final order is caching, scope, index,
                    // synonym, then the provider's fields.
                    ilfi.Insert(0, GetCachingField(entity));
                }
                fields = ilfi.ToArray();
                // Cached together with the entity, so FieldInfoCacheValue can expire the entry
                // when the entity becomes dirty.
                this[path] = new FieldInfoCacheValue(fields, FieldInfoTTLInMinutes, entity);
            }

            return fields;
        }

        public IFieldInfo[] GetFields(string path, IFieldInfoProvider fieldInfoProvider)
        {
            IFieldInfo[] fields = LookupFieldInfo(path);
            if (fields == null)
            {
                List<IFieldInfo> lfi = fieldInfoProvider.GetFields(path).ToList();
                // GetFields receives only a path, so the entity is resolved through the entities
                // provider to decide on the special fields and to track dirtiness.
                IEntity entity = _entitiesProvider.FromPath(path);
                if (entity is IParametersEntity)
                {
                    // Add special field
                    lfi.Insert(0, GetSynonymField(entity));
                    lfi.Insert(0, GetIndexField(entity));
                    lfi.Insert(0, GetScopeField(entity));
                    lfi.Insert(0, GetCachingField(entity));
                }
                fields = lfi.ToArray();
                this[path] = new FieldInfoCacheValue(fields, FieldInfoTTLInMinutes, entity);
            }
            return fields;
        }
    }
}
