/*
 * Builds a ranked table of cached and active connection counts per alias, with a synthetic "_ALL"
 * total row first. The constructor reads the sources from the aliases ini and gets one row per
 * source from the connection cache server. It sums both counts into the total, orders the rows,
 * trims them, and stores them in this list. ToDictionary re-shapes the rows into a map keyed by
 * alias.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using System.Linq;
using System.Runtime.InteropServices;
using ZalviRo.Data;
using ZalviRo.Data.Ddi.Common;
using ZenteRex.Infrastrcture;

namespace ZalviRo.Server.Metrics
{
    public class ConnectionCacheMetrics : List<CachedConnectionMetrics>
    {
        public ConnectionCacheMetrics(Formatting format = Formatting.None, int? take = null)
        {
            var cc = Common.GetConnectionCacheServer();

            var commonIni = Common.GetAliasesIni();
            var sources = Common.ReadSources(commonIni);

            var rows = new List<CachedConnectionMetrics>();
            foreach (var src in sources)
            {
                var connection = CachedConnectionMetrics.FromAlias(src, cc, commonIni);
                rows.Add(connection);
            }

            //  Create total row
            var totalRow = new CachedConnectionMetrics("_ALL");
            totalRow.ActiveMeasure = new Measure<long>();
            totalRow.CachedMeasure = new Measure<long>();
            foreach (var row in rows)
            {
                // Both totals are plain sums, since connection counts are additive and need no
                // weighting.
                totalRow.ActiveMeasure.Value += row.ActiveMeasure.Value;
                totalRow.CachedMeasure.Value += row.CachedMeasure.Value;
            }

            // Aliases with the most connections, cached plus active, come first, and ties are
            // broken by alias.
            var list = rows.OrderByDescending(data => data.CachedMeasure.Value + data.ActiveMeasure.Value).ThenBy(data => data.Alias);
            // The limit is 20 rows when format is None and take is unset, unlimited when formatted
            // and take is unset, and take when it is given.
            var finalList = list.Take(((format == Formatting.None) && !take.HasValue) ? 20 : ((!take.HasValue) ? int.MaxValue : take.Value)).ToList();
            // The total goes in after trimming, so it stays first and is not counted against the
            // limit.
            finalList.Insert(0, totalRow);
            foreach (var item in finalList)
            {
                this.Add(item);
            }
        }

        public MapKeyToExpandoObjectBase ToDictionary()
        {
            var map = new MapSortedKeyToExpandoObject();
            foreach (var item in this)
            {
                dynamic metrics = new System.Dynamic.ExpandoObject();
                // The measure objects are stored rather than their Value, and each alias, "_ALL"
                // included, becomes a key.
                metrics.Cached = item.CachedMeasure;
                metrics.Active = item.ActiveMeasure;

                map.MapKeyToValue[item.Alias] = metrics;
            }
            return map;
        }
    }
}
