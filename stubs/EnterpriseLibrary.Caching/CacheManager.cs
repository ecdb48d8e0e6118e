// Stand-in for the Enterprise Library 5 Caching block (EnterpriseLibrary.Caching, not served here).
// It holds only the members that 016's CustomCacheHelper and the caches of 104 and 128 call: an
// in-memory cache manager whose expired items are dropped on access and on each poll, and which
// scavenges the least-priority, least-recently-used items when it grows past its maximum.
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Threading;
using Microsoft.Practices.EnterpriseLibrary.Caching.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Caching
{
    public enum CacheItemPriority { None = 0, Low = 1, Normal = 2, High = 3, NotRemovable = 4 }

    public interface ICacheItemExpiration
    {
        bool HasExpired();

        /// <summary>Told each time the item is read.</summary>
        void Notify();
    }

    public interface ICacheItemRefreshAction
    {
        void Refresh(string removedKey, object expiredValue, CacheItemRemovedReason removalReason);
    }

    public enum CacheItemRemovedReason { Expired, Removed, Scavenged, Unknown }

    public interface ICacheManager
    {
        void Add(string key, object value);
        void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations);
        bool Contains(string key);
        object GetData(string key);
        void Remove(string key);

        /// <summary>The item's value, as GetData.</summary>
        object this[string key] { get; }
    }

    public class CacheManager : ICacheManager, IDisposable
    {
        private class Item
        {
            public object Value;
            public CacheItemPriority Priority;
            public ICacheItemRefreshAction RefreshAction;
            public ICacheItemExpiration[] Expirations;
            public long LastAccess;

            public bool HasExpired()
            {
                return Expirations.Any(e => e != null && e.HasExpired());
            }
        }

        private readonly Dictionary<string, Item> items = new Dictionary<string, Item>();
        private readonly int maximumElementsInCacheBeforeScavenging;
        private readonly int numberToRemoveWhenScavenging;
        private readonly Timer pollTimer;
        private long accessCounter;

        public CacheManager(int expirationPollFrequencyInSeconds, int maximumElementsInCacheBeforeScavenging, int numberToRemoveWhenScavenging)
        {
            this.maximumElementsInCacheBeforeScavenging = maximumElementsInCacheBeforeScavenging;
            this.numberToRemoveWhenScavenging = numberToRemoveWhenScavenging;
            if (expirationPollFrequencyInSeconds > 0)
            {
                var period = TimeSpan.FromSeconds(expirationPollFrequencyInSeconds);
                pollTimer = new Timer(_ => RemoveExpired(), null, period, period);
            }
        }

        public void Add(string key, object value)
        {
            Add(key, value, CacheItemPriority.Normal, null);
        }

        public void Add(string key, object value, CacheItemPriority scavengingPriority, ICacheItemRefreshAction refreshAction, params ICacheItemExpiration[] expirations)
        {
            if (key == null)
                throw new ArgumentNullException("key");
            lock (items)
            {
                items[key] = new Item
                {
                    Value = value,
                    Priority = scavengingPriority,
                    RefreshAction = refreshAction,
                    Expirations = expirations ?? new ICacheItemExpiration[0],
                    LastAccess = ++accessCounter
                };
                if (items.Count > maximumElementsInCacheBeforeScavenging)
                    Scavenge();
            }
        }

        public bool Contains(string key)
        {
            lock (items)
                return Find(key) != null;
        }

        object ICacheManager.this[string key] => GetData(key);

        public object GetData(string key)
        {
            lock (items)
            {
                Item item = Find(key);
                if (item == null)
                    return null;
                item.LastAccess = ++accessCounter;
                foreach (var e in item.Expirations)
                    e?.Notify();
                return item.Value;
            }
        }

        public void Remove(string key)
        {
            lock (items)
                items.Remove(key);
        }

        public void Dispose()
        {
            pollTimer?.Dispose();
        }

        private Item Find(string key)
        {
            Item item;
            if (key == null || !items.TryGetValue(key, out item))
                return null;
            if (item.HasExpired())
            {
                Drop(key, item, CacheItemRemovedReason.Expired);
                return null;
            }
            return item;
        }

        private void RemoveExpired()
        {
            lock (items)
            {
                foreach (var kv in items.Where(kv => kv.Value.HasExpired()).ToList())
                    Drop(kv.Key, kv.Value, CacheItemRemovedReason.Expired);
            }
        }

        private void Scavenge()
        {
            var victims = items.Where(kv => kv.Value.Priority != CacheItemPriority.NotRemovable)
                .OrderBy(kv => kv.Value.Priority).ThenBy(kv => kv.Value.LastAccess)
                .Take(numberToRemoveWhenScavenging).ToList();
            foreach (var kv in victims)
                Drop(kv.Key, kv.Value, CacheItemRemovedReason.Scavenged);
        }

        private void Drop(string key, Item item, CacheItemRemovedReason reason)
        {
            items.Remove(key);
            try
            {
                item.RefreshAction?.Refresh(key, item.Value, reason);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Builds a new cache manager from the "cachingConfiguration" section of the source.
    /// </summary>
    public class CacheManagerFactory
    {
        private readonly DictionaryConfigurationSource configurationSource;

        public CacheManagerFactory(DictionaryConfigurationSource configurationSource)
        {
            this.configurationSource = configurationSource;
        }

        public ICacheManager Create(string name)
        {
            var settings = configurationSource.GetSection("cachingConfiguration") as CacheManagerSettings;
            var data = settings?.CacheManagers.FirstOrDefault(m => m.Name == name);
            if (data == null)
                throw new ConfigurationErrorsException("No cache manager named '" + name + "' is configured.");
            if (!settings.BackingStores.Any(s => s.Name == data.CacheStorage))
                throw new ConfigurationErrorsException("No backing store named '" + data.CacheStorage + "' is configured.");
            return new CacheManager(data.ExpirationPollFrequencyInSeconds, data.MaximumElementsInCacheBeforeScavenging, data.NumberToRemoveWhenScavenging);
        }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Caching.Expirations
{
    public class NeverExpired : ICacheItemExpiration
    {
        public bool HasExpired() { return false; }
        public void Notify() { }
    }

    public class AbsoluteTime : ICacheItemExpiration
    {
        private readonly DateTime absoluteExpirationTime;

        public AbsoluteTime(TimeSpan timeFromNow)
        {
            absoluteExpirationTime = DateTime.Now + timeFromNow;
        }

        public bool HasExpired() { return DateTime.Now >= absoluteExpirationTime; }
        public void Notify() { }
    }

    public class SlidingTime : ICacheItemExpiration
    {
        private readonly TimeSpan itemSlidingExpiration;
        private DateTime timeLastUsed = DateTime.Now;

        public SlidingTime(TimeSpan slidingExpiration)
        {
            itemSlidingExpiration = slidingExpiration;
        }

        public bool HasExpired() { return DateTime.Now >= timeLastUsed + itemSlidingExpiration; }
        public void Notify() { timeLastUsed = DateTime.Now; }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Caching.BackingStoreImplementations
{
    /// <summary>Keeps nothing outside memory.</summary>
    public class NullBackingStore
    {
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Caching.Configuration
{
    public class CacheManagerSettings : ConfigurationSection
    {
        public string DefaultCacheManager { get; set; }
        public List<CacheStorageData> BackingStores { get; } = new List<CacheStorageData>();
        public List<CacheManagerData> CacheManagers { get; } = new List<CacheManagerData>();
    }

    public class CacheStorageData
    {
        public CacheStorageData(string name, Type type)
        {
            Name = name;
            Type = type;
        }

        public string Name { get; }
        public Type Type { get; }
    }

    public class CacheManagerData
    {
        public CacheManagerData(string name, int expirationPollFrequencyInSeconds, int maximumElementsInCacheBeforeScavenging, int numberToRemoveWhenScavenging, string cacheStorage)
        {
            Name = name;
            ExpirationPollFrequencyInSeconds = expirationPollFrequencyInSeconds;
            MaximumElementsInCacheBeforeScavenging = maximumElementsInCacheBeforeScavenging;
            NumberToRemoveWhenScavenging = numberToRemoveWhenScavenging;
            CacheStorage = cacheStorage;
        }

        public string Name { get; }
        public int ExpirationPollFrequencyInSeconds { get; }
        public int MaximumElementsInCacheBeforeScavenging { get; }
        public int NumberToRemoveWhenScavenging { get; }
        public string CacheStorage { get; }
    }
}

namespace Microsoft.Practices.EnterpriseLibrary.Common.Configuration
{
    public class DictionaryConfigurationSource
    {
        private readonly Dictionary<string, ConfigurationSection> sections = new Dictionary<string, ConfigurationSection>();

        public void Add(string sectionName, ConfigurationSection configurationSection)
        {
            sections.Add(sectionName, configurationSection);
        }

        public ConfigurationSection GetSection(string sectionName)
        {
            ConfigurationSection section;
            return sections.TryGetValue(sectionName, out section) ? section : null;
        }
    }
}
