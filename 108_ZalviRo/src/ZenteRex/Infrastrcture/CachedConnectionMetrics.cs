/*
 * Builds a snapshot of one alias's connection cache: the cached and active connection counts, each
 * with warning, critical, minimum and maximum thresholds. FromAlias asks the cache server for XML
 * info and reads the alias's MaxCnxInCache from the INI, defaulting to 25. It derives every
 * threshold from that number, then parses both counts, or sets them to zero when the info is empty
 * or whitespace. Cached and Active return 0 while their measure is unset.
 */
using System;
using D7DCCXLib;
using ZalviRo.Data.Ddi.Common;
using System.Xml;
using ZalviRo.Server.Metrics;

namespace ZenteRex.Infrastrcture
{
    public class CachedConnectionMetrics
    {
        public string Alias { get; set; }
        public long Cached
        {
            get
            {
                // Covers an instance built with the constructor alone, where no measure has been
                // assigned yet.
                if (CachedMeasure == null)
                    return 0;

                return CachedMeasure.Value;
            }
        }
        public long Active
        {
            get
            {
                if (ActiveMeasure == null)
                    return 0;

                return ActiveMeasure.Value;
            }
        }
        public Measure<long> CachedMeasure { get; set; }
        public Measure<long> ActiveMeasure { get; set; }

        public CachedConnectionMetrics(string alias)
        {
            this.Alias = alias;
        }

        public static CachedConnectionMetrics FromAlias(string alias, ID7ConnectionCacheServer3 I3, ReadWriteConfigWithIni aliasesIni)
        {
            var info = I3.GetCacheInfo(alias, null);

            CachedConnectionMetrics newCmd = new CachedConnectionMetrics(alias)
            {
                // Tipos de mediciones
                CachedMeasure = new Measure<long>() { Unit = UnitType.Counter }, 
                ActiveMeasure = new Measure<long>() { Unit = UnitType.Counter } 
            };


            int connectionCache = aliasesIni.GetProfileInt(alias, "MaxCnxInCache", 25); // Máximo de conexiones para el alias

            // Cached thresholds are fractions of the maximum; with 25, warning is 20, critical is
            // 22 (22.5 cut by the long cast), and the range is 0 to 25.
            newCmd.CachedMeasure.UnserializedWarningValue = (long)(connectionCache * 0.8);
            newCmd.CachedMeasure.UnserializedCriticalValue = (long)(connectionCache * 0.9);
            newCmd.CachedMeasure.UnserializedMinimumValue = 0;
            newCmd.CachedMeasure.UnserializedMaximumValue = connectionCache;

            // Active thresholds go past the cache size; with 25, warning is 37 (37.5 cut),
            // critical is 50 and maximum is 62 (62.5 cut).
            newCmd.ActiveMeasure.UnserializedWarningValue = (long)(connectionCache * 1.5);
            newCmd.ActiveMeasure.UnserializedCriticalValue = connectionCache * 2;
            newCmd.ActiveMeasure.UnserializedMinimumValue = 0;
            newCmd.ActiveMeasure.UnserializedMaximumValue = (long)(connectionCache * 2.5);

            if (!String.IsNullOrWhiteSpace(info))
            {
                XmlDocument doc = new XmlDocument();
                // A null resolver keeps the parser from fetching external resources named in the
                // reply.
                doc.XmlResolver = null;
                doc.LoadXml(info);

                newCmd.CachedMeasure.Value = Common.GetInteger(doc, "/Document/ConnectionsInCache");
                newCmd.ActiveMeasure.Value = Common.GetInteger(doc, "/Document/ActiveConnections");
            }
            else
            {
                // Guarding here avoids the exception LoadXml throws on an empty string, so a blank
                // reply gives zeros.
                newCmd.CachedMeasure.Value = 0;
                newCmd.ActiveMeasure.Value = 0;
            }



            return newCmd;
        }
    }
}
