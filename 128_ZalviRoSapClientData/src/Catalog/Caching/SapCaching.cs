using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;
using ZalviRo.dordelix.Misc;
using ZalviRo.Microsoft.Practices.EnterpriseLibrary.Caching.Helpers;

namespace ZalviRo.Sap.Client.Data.Catalog.Caching
{
    /// <summary>
    /// This confiuguration object encapsulate the Data catalog OptionsEnum (see below) and the ICacheManager object itself.
    /// To simplify syntax, when Caches[OptionsEnum] references a cache which is not defined yet, then Data catalog OptionsEnum provide a default cache.
    /// <code>
    /// void Main(string[] args)
    /// {       
    ///     /* cache */
    ///     Sap.Client.Data.Catalog.Caching.Caches catalogCache = new Sap.Client.Data.Catalog.Caching.Caches();
    ///     ICacheManager cache;
    ///     String key;
    ///
    ///     key = "Copy #1";
    ///     cache = catalogCache[OptionsEnum.BrowseStandardTables];
    ///     if (!cache.Contains(key))
    ///     {
    ///     }
    /// }
    /// </code>
    /// </summary>
    public class Caches : Dictionary<OptionsEnum, ICacheManager>
    {
        #region Constants
        #endregion Constants

        #region Constructor
        /// <summary>
        /// Registers the default configuration once per instance, which every cache created by
        /// GetCache uses.
        /// </summary>
        public Caches()
        {
            cacheHlp.CreateCachingConfiguration(defaultCacheName, 60, 1000, 3, "myStorage");
        }
        #endregion Constructor

        #region GetCache provides default cache if whichKey not present
        const String defaultCacheName = "default";

        CustomCacheHelper cacheHlp = new CustomCacheHelper();
        
        /// <summary>
        /// Null or empty keys map to "&lt;blank&gt;", so such keys share one cache entry instead of
        /// failing.
        /// </summary>
        public String BuildKeyString(String key)
        {
            return (String)ZalviRo.dordelix.Misc.Converter.DefaultIfNullOrEmpty(key, "<blank>");
        }

        /// <summary>
        /// Get a cache based on caching options
        /// </summary>
        /// <param name="whichKey"></param>
        /// <returns></returns>
        public ICacheManager GetCache(OptionsEnum whichKey)
        {
            // An option without a registered cache gets the default cache created on first use and
            // kept, so later calls return the same manager.
            if (this.ContainsKey(whichKey))
            {
                return this[whichKey];
            }
            else
            {
                var iCacheManager = cacheHlp.CreateCache(defaultCacheName);
                this[whichKey] = iCacheManager;
                return iCacheManager;
            }
        }

        /// <summary>
        /// Get a cache based on caching options and only if options allow caching
        /// </summary>
        /// <param name="whichKey"></param>
        /// <param name="options">catalog options</param>
        /// <returns></returns>
        public ICacheManager GetCache(OptionsEnum whichKey, OptionsEnum options)
        {
            // Returns null when the options do not include whichKey; callers must treat null as
            // caching turned off.
            if (0 == (options & whichKey))
                return null;
            return GetCache(whichKey);
        }

        /// <summary>
        /// Try Get a cache based on caching options and only if options allow caching
        /// </summary>
        /// <param name="whichCache"></param>
        /// <param name="key">if cache allow caching and key is not empty then key is searched in the cache</param>
        /// <param name="options">catalog options</param>
        /// <param name="data">set to the cache entry</param>
        /// <returns></returns>
        public ICacheManager TryGetValue<T>(OptionsEnum whichCache, String key, OptionsEnum options, out T data)
        {
            // data stays default(T) when caching is off, the key is null, or the entry is missing.
            data = default(T);
            var icache = GetCache(whichCache, options);
            if (null != icache)
            {
                if (null != key)
                {
                    // The cast throws if the stored entry is not a T; a missing entry yields null,
                    // which becomes default(T).
                    data = (T)(icache[BuildKeyString(key)]);
                }
            }
            // The manager is returned even on a miss, so the caller can store the value
            // afterwards.
            return icache;
        }

        /// <summary>
        /// The overloads below convert the catalog OptionsEnum by numeric value, so both enums must
        /// keep the same flag values.
        /// </summary>
        public ICacheManager GetCache(Catalog.OptionsEnum whichKey)
        {
            return GetCache((OptionsEnum)whichKey);
        }

        public ICacheManager GetCache(Catalog.OptionsEnum whichKey, Catalog.OptionsEnum options)
        {
            return GetCache((OptionsEnum)whichKey, (OptionsEnum)options);
        }

        public ICacheManager TryGetValue<T>(Catalog.OptionsEnum whichKey, Catalog.OptionsEnum options, String key, out T data)
        {
            return TryGetValue<T>((OptionsEnum)whichKey, key, (OptionsEnum)options, out data);
        }

        #endregion GetCache provides default cache if whichKey not present
    }
}

namespace ZalviRo.Sap.Client.Data.Catalog.Caching
{
    /// <summary>
    /// Help caching data based on catalog options
    /// </summary>
    public class Helper<TCachedRet>
    {
        #region Contructor

        /// <summary>
        /// Wraps one lookup and store for a single key under fixed options.
        /// </summary>
        public Helper(Caches catalogCache, ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options, String key)
        {
            this.catalogCache = catalogCache;
            this.options = options;
            this.key = key;
        }

        #endregion Contructor

        #region Methods

        /// <summary>
        /// Remembers which cache was searched so that SetData without an argument writes to the
        /// same cache.
        /// </summary>
        public TCachedRet GetCachedData(ZalviRo.Sap.Client.Data.Catalog.OptionsEnum whichCache)
        {
            this.whichCache = whichCache;
            iCacheManager = this.catalogCache.TryGetValue(whichCache, this.options, this.key, out this.cachedRet);
            return this.cachedRet;
        }

        /// <summary>
        /// SetData writes nothing unless GetCachedData ran first or whichCache is passed; otherwise
        /// iCacheManager is still null.
        /// </summary>
        public void SetData(TCachedRet data, ZalviRo.Sap.Client.Data.Catalog.OptionsEnum? whichCache = null)
        {
            if (whichCache != null)
            {
                GetCachedData((ZalviRo.Sap.Client.Data.Catalog.OptionsEnum)whichCache);
            }
            if (null != iCacheManager)
            {
                // Storing null removes the entry, so null can never be cached as a value.
                if (null == data)
                    iCacheManager.Remove(catalogCache.BuildKeyString(key));
                else
                    iCacheManager.Add(catalogCache.BuildKeyString(key), data);
            }
        }

        #endregion Methods

        #region private
        Caches catalogCache;
        ZalviRo.Sap.Client.Data.Catalog.OptionsEnum options;
        String key;
        TCachedRet cachedRet;
        ICacheManager iCacheManager;
        ZalviRo.Sap.Client.Data.Catalog.OptionsEnum whichCache;
        #endregion private
    }
}
