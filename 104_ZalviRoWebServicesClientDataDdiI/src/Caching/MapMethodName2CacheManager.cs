using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.Expirations;
using ZalviRo.Microsoft.Practices.EnterpriseLibrary.Caching.Helpers;
using System.CodeDom.Compiler;
using System.Collections.Generic;

namespace ZalviRo.Web.Services.Client.Data.Ddi.IDdi.Caching
{
    /// <summary>
    /// this class is a helper to build and remember one diferent cachemanager for each web method
    /// </summary>
    public class MapMethodName2CacheManager : Dictionary<string, ICacheManager>
    {
        /// <summary>
        /// referenced settings
        /// </summary>
        private Dictionary<string, CacheSettings> mapMethodName2CacheSettings;

        /// <summary>
        /// settings decided when there is no one for a given method
        /// </summary>
        private CacheSettings defaultCacheSettings = new CacheSettings();

        /// <summary>
        /// default constructor
        /// use it for buiding a new instance from scratch
        /// </summary>
        public MapMethodName2CacheManager()
        {
            this.mapMethodName2CacheSettings = null;
        }

        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="defaultCacheSettings">default cashe settings to use when there is no one for a given method</param>
        /// <param name="mapMethodName2CacheSettings">settings for each method</param>
        public MapMethodName2CacheManager(CacheSettings defaultCacheSettings, Dictionary<string, CacheSettings> mapMethodName2CacheSettings)
        {
            this.defaultCacheSettings = defaultCacheSettings;
            this.mapMethodName2CacheSettings = mapMethodName2CacheSettings;
        }

        /// <summary>
        /// core method
        /// </summary>
        /// <param name="methodName">token used as a key to track cachemanager for each method</param>
        /// <returns></returns>
        public ICacheManager GetCache(string methodName)
        {
            // already created cache manager for this method
            if (this.ContainsKey(methodName))
                return this[methodName];

            // extract caching policy or use default value
            var cacheSettings = this.getCacheSettings(methodName);

            // create a new cachemanager
            Microsoft.Practices.EnterpriseLibrary.Caching.Helpers.CustomCacheHelper cacheHelper = new Microsoft.Practices.EnterpriseLibrary.Caching.Helpers.CustomCacheHelper();
            // The cache and its configuration are named after the method, so each method keeps its
            // own scavenging settings.
            cacheHelper.CreateCachingConfiguration(methodName, cacheSettings.ExpirationPollFrequencyInSeconds, cacheSettings.MaximumElementsInCacheBeforeScavenging, cacheSettings.NumberToRemoveWhenScavenging, "myStorage");
            ICacheManager cacheManager = cacheHelper.CreateCache(methodName);
            // Created once per method name and reused afterwards.
            this[methodName] = cacheManager;
            return cacheManager;
        }

        /// <summary>
        /// returns caching policy
        /// </summary>
        /// <param name="methodName"></param>
        /// <returns></returns>
        public ICacheItemExpiration GetExpiration(string methodName)
        {
            // extract caching policy or use default value
            CacheSettings cs = getCacheSettings(methodName);
            return cs.DefaultExpiration;
        }

        /// <summary>
        /// always return a valid setting, the default one when there is none for the method
        /// </summary>
        /// <param name="methodName"></param>
        /// <returns></returns>
        private CacheSettings getCacheSettings(string methodName)
        {
            CacheSettings result = null;
            if (this.mapMethodName2CacheSettings != null)
                if (mapMethodName2CacheSettings.ContainsKey(methodName))
                    result = mapMethodName2CacheSettings[methodName];
            // Unknown methods, or a null map, use the default settings.
            if (result == null)
                result = defaultCacheSettings;
            return result;
        }
    }
}
