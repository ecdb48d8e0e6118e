/*
 * Caches each group's dataset list from the Power BI REST client, keyed by group id, with a null
 * id stored under the empty-string key. Lookup asks the base cache first. When the base returns
 * nothing, it fetches the list through the client and stores it with the cache's expiry delay.
 * GetDataset and GetDatasetId build on Lookup by name, and each returns null when the step before
 * it finds nothing.
 */
using ZalviRo.MS.PowerBI.Api.Rest;
using ZalviRo.MS.PowerBI.Api.Rest.Infrastructure;

namespace ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi
{
    internal class DatasetsCacheValue : CacheValueBase
    {
        public IPBIDataset[] Datasets
        {
            get;
            set;
        }

        public DatasetsCacheValue(int expirationDelayInMinutes) : base(expirationDelayInMinutes)
        {

        }
    }

    internal class DatasetsCache : CacheBase<string, DatasetsCacheValue>
    {
        public DatasetsCache(int expirationDelayInMinutes) : base(expirationDelayInMinutes)
        {
        }

        public DatasetsCacheValue Lookup(IPowerBIRestClient client, string groupId = null)
        {
            // Mapping null to an empty key makes a null group id and an empty one share a single
            // entry, while the client still receives the original groupId.
            var entry = base.Lookup(groupId ?? string.Empty);

            if (entry == null)
            {
                // On a miss the datasets are fetched and stored with the delay given to the cache,
                // so a delay of 10 makes the entry expire ten minutes from now.
                entry = new DatasetsCacheValue(_expirationDelayInMinutes)
                {
                    Datasets = client.GetDatasets(groupId)
                };

                this[groupId ?? string.Empty] = entry;
            }

            return entry;

        }

        public IPBIDataset GetDataset(IPowerBIRestClient client, string datasetName, string groupId)
        {
            var entry = Lookup(client, groupId);
            if (entry == null)
            {
                return null;
            }

            return entry.Datasets.GetDataset(datasetName, false);
        }

        public string GetDatasetId(IPowerBIRestClient client, string datasetName, string groupId = null)
        {
            var dataset = GetDataset(client, datasetName, groupId);
            if (dataset == null)
            {
                return null;
            }

            return dataset.id;
        }

    }
}
