/*
 * Caches the table list of a Power BI dataset under a key built from group and dataset, so the
 * REST client is called only when the cache has no entry for that key. Each stored value fixes its
 * own expiry time when it is created.
 */
#region Usings

using System;
using System.Linq;
using ZalviRo.MS.PowerBI.Api.Rest;
using ZalviRo.Core.Collections.Generic;

#endregion

namespace ZalviRo.MS.PowerBI.RestAPI.Data.Ddi.IDdi
{
    internal class TablesCache : CacheBase<string, TablesCacheValue>
    {

        public TablesCache(int expirationDelayInMinutes) : base(expirationDelayInMinutes) { }

        public TablesCacheValue Lookup(IPowerBIRestClient client, string datasetId, string groupId = null)
        {

            // A null group and an empty group give the same key: dataset "abc" with no group maps
            // to "/abc", and with group "g1" it maps to "g1/abc".
            string key = (groupId ?? string.Empty) + "/" + datasetId;

            TablesCacheValue value = base.Lookup(key);

            if (value == null)
            {
                value = new TablesCacheValue(_expirationDelayInMinutes)
                {
                    Tables = client.GetTables(datasetId: datasetId
                                            , groupId: groupId)
                };

                this[key] = value;
            }

            return value;
        }
    }

    internal class TablesCacheValue : ICacheExpiration
    {

        public IPBITable[] Tables { get; set; }

        private DateTime _expirationDate;

        public TablesCacheValue(int expirationDelayInMinutes)
        {
            // Uses local time; with a delay of 0, HasExpired reports the value as expired at once,
            // since Now is already at or past the date.
            _expirationDate = DateTime.Now.AddMinutes(expirationDelayInMinutes);
        }

        public bool HasExpired()
        {
            return DateTime.Now >= _expirationDate;
        }
    }
}
