/*
 * Builds a ranked table of per-alias metrics for the given category from the connection cache
 * server, with a synthetic "_ALL" total row at the top. The constructor reads the sources from the
 * aliases ini, builds one row per source, and sums counts into the total. It orders the rows by
 * median plus average time and trims the list. ToDictionary then re-shapes the stored rows into a
 * map keyed by alias.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ZenteRex.Infrastructure;
using ZalviRo.Data.Ddi;
using ZalviRo.Data.Ddi.Common;
using System.Runtime.InteropServices;
using System.Dynamic;
using ZenteRex.Infrastrcture;
using ZalviRo.Data;

namespace ZalviRo.Server.Metrics
{
    public class ConnectionCacheDdiMetrics : List<DdiMetrics>
    {
        public ConnectionCacheDdiMetrics(Formatting format = Formatting.None, string category = "Connect", int? take = null)
        {
            var cc = Common.GetConnectionCacheServer();

            var commonIni = Common.GetAliasesIni();
            var sources = Common.ReadSources(commonIni);

            var rows = new List<DdiMetrics>();
            foreach (var src in sources)
            {
                var connection = DdiMetrics.FromAlias(src, cc, commonIni, category);
                rows.Add(connection);
            }

            //  Create total row
            var totalRow = new DdiMetrics("_ALL");
            // The total row gets fresh zeroed measures so the loop below can add into them.
            totalRow.CountMeasure = new Measure<long>();
            totalRow.AvgTimeMeasure = new Measure<double>();
            foreach (var row in rows)
            {
                totalRow.CountMeasure.Value += row.CountMeasure.Value;
                // This accumulates time multiplied by count rather than raw averages, so busy
                // aliases weigh more. For example, avg 10 with count 2 and avg 40 with count 1
                // give 60.
                totalRow.AvgTimeMeasure.Value += row.AvgTimeMeasure.Value * row.CountMeasure.Value;
            }
            // Dividing by the total count turns the weighted sum into a weighted average: 60 / 3 =
            // 20. The guard skips division when no calls were counted.
            if (totalRow.CountMeasure.Value > 0)
            {
                //  Has to get weight average in total row
                totalRow.AvgTimeMeasure.Value = totalRow.AvgTimeMeasure.Value / totalRow.CountMeasure.Value;
            }

            // Slowest aliases come first, and equal scores fall back to alias order so the result
            // is stable.
            var list = rows.OrderByDescending(data => data.MedianTimeMeasure.Value + data.AvgTimeMeasure.Value).ThenBy(data => data.Alias);
            // With no format and no take, the limit is 20 rows; with formatting but no take, all
            // rows are kept; otherwise take rows are kept.
            var finalList = list.Take(((format == Formatting.None) && !take.HasValue) ? 20 : ((!take.HasValue) ? int.MaxValue : take.Value)).ToList();
            // The total is inserted after trimming, so it always sits at index 0 and never uses up
            // a slot of the limit.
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
                // The Measure objects themselves are stored, not their Value, so the serialized
                // output keeps each measure's whole shape.
                metrics.LastTime = item.LastTimeMeasure;
                metrics.Count = item.CountMeasure;
                metrics.MaxTime = item.MaxTimeMeasure;
                metrics.MinTime = item.MinTimeMeasure;
                metrics.MedianTime = item.MedianTimeMeasure;
                metrics.AvgTime = item.AvgTimeMeasure;
                metrics.HarMeanSpeed = item.HarMeanSpeed;

                map.MapKeyToValue[item.Alias] = metrics;
            }
            return map;
        }
    }
}
