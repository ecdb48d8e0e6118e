/*
 * Builds Enterprise Library caching settings in memory, without an application config file, and
 * creates cache managers from them. A caller first registers a policy with
 * CreateCachingConfiguration, which stores a settings section in this instance's dictionary-backed
 * source. CreateCache then reads that source to build the named manager.
 */
using System;
using Microsoft.Practices.EnterpriseLibrary.Caching;
using Microsoft.Practices.EnterpriseLibrary.Caching.BackingStoreImplementations;
using Microsoft.Practices.EnterpriseLibrary.Caching.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace ZalviRo.Microsoft.Practices.EnterpriseLibrary.Caching.Helpers
{
    public class CustomCacheHelper
    {
        private DictionaryConfigurationSource dictionaryConfigSource;

        public CustomCacheHelper()
        {
            dictionaryConfigSource = new DictionaryConfigurationSource();
        }

        public void CreateCachingConfiguration(string policyName, int expirationPollFrequencyInSeconds, int maximumElementsInCacheBeforeScavenging, int numberToRemoveWhenScavenging, string cacheStorageName)
        {
            // NullBackingStore keeps no persistent copy, so cached items live only in memory.
            var backingStoreType = typeof(NullBackingStore);

            CreateCachingConfiguration(policyName, expirationPollFrequencyInSeconds, maximumElementsInCacheBeforeScavenging, numberToRemoveWhenScavenging, backingStoreType, cacheStorageName);
        }

        public void CreateCachingConfiguration(string policyName, int expirationPollFrequencyInSeconds, int maximumElementsInCacheBeforeScavenging, int numberToRemoveWhenScavenging,Type backingStoreType, string cacheStorageName)
        {
            var settings = new CacheManagerSettings();
            // The policy name is both the default manager and the manager's own name, so
            // CreateCache must receive this same name.
            settings.DefaultCacheManager = policyName;

            var storage = new CacheStorageData(cacheStorageName, backingStoreType);
           
            settings.BackingStores.Add(storage);
            // cacheStorageName links this manager to the backing store added above.
            var cache = new CacheManagerData(
                policyName,
                expirationPollFrequencyInSeconds,
                maximumElementsInCacheBeforeScavenging,
                numberToRemoveWhenScavenging,
                cacheStorageName);

            settings.CacheManagers.Add(cache);
            dictionaryConfigSource.Add("cachingConfiguration", settings);
        }

        public ICacheManager CreateCache(string policyName)
        {
            // Register the policy with CreateCachingConfiguration before this call, since the
            // factory reads settings from that source.
            var cacheFactory = new CacheManagerFactory(dictionaryConfigSource);

            return cacheFactory.Create(policyName);
        }
    }
}
