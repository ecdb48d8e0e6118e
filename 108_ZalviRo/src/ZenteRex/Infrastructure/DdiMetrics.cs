/*
 * Builds count and timing statistics for one alias from the cache server's XML info. FromAlias
 * requests the info, then reads one count and six double values from /Document, building each
 * element name from the category. With the default "Connect", the names are ConnectCount,
 * LastConnectTime, MaximumConnectTime and so on. Each double getter rounds to three decimals and
 * returns 0 while its measure is unset. ToString joins the alias, the count and five of the
 * timings with " / ".
 */
using System;
using D7DCCXLib;
using ZalviRo.Data.Ddi.Common;
using System.Xml;
using ZalviRo.Server.Metrics;

namespace ZenteRex.Infrastructure
{
    public class DdiMetrics
    {
      
        public string Alias { get; set; }
        public long Count
        {
            get
            {
                // Covers an instance built with the constructor alone, where no measure has been
                // assigned yet.
                if (CountMeasure == null)
                    return 0;

                return CountMeasure.Value;
            }
        }
        public double LastTime
        {
            get
            {
                if (LastTimeMeasure == null)
                    return 0;

                // Only the reading is rounded, so 0.12345 reads as 0.123 while the measure keeps
                // full precision.
                return Math.Round(LastTimeMeasure.Value, 3);
            }
        }
        public double MaxTime
        {
            get
            {
                if (MaxTimeMeasure == null)
                    return 0;

                return Math.Round(MaxTimeMeasure.Value, 3);
            }
        }

        public double MinTime
        {
            get
            {
                if (MinTimeMeasure == null)
                    return 0;

                return Math.Round(MinTimeMeasure.Value, 3);
            }
        }
        public double MedianTime
        {
            get
            {
                if (MedianTimeMeasure == null)
                    return 0;

                return Math.Round(MedianTimeMeasure.Value, 3);
            }
        }
        public double AvgTime
        {
            get
            {
                if (AvgTimeMeasure == null)
                    return 0;

                return Math.Round(AvgTimeMeasure.Value, 3);
            }
        }
        public double HarMeanSpeed
        {
            get
            {
                if (HarMeanSpeedMeasure == null)
                    return 0;

                return Math.Round(HarMeanSpeedMeasure.Value, 3);
            }
        }
        /// <summary>
        /// Each getter above reads one of these; a consumer may replace or clear a measure, and the
        /// getter then falls back to 0.
        /// </summary>
        public Measure<long> CountMeasure { get; set; }
        public Measure<double> LastTimeMeasure { get; set; }
        public Measure<double> MaxTimeMeasure { get; set; }
        public Measure<double> MinTimeMeasure { get; set; }
        public Measure<double> MedianTimeMeasure { get; set; }
        public Measure<double> AvgTimeMeasure { get; set; }
        public Measure<double> HarMeanSpeedMeasure { get; set; }

        public DdiMetrics(string alias)
        {
            this.Alias = alias;
        }

        /// <summary>
        /// The category is spliced into every XPath unchanged, so it has to match the element names
        /// exactly, case included.
        /// </summary>
        public static DdiMetrics FromAlias(string alias, ID7ConnectionCacheServer3 I3, ReadWriteConfigWithIni aliasesIni, string category = "Connect")
        {
            var info= I3.GetCacheInfo(alias, null);

            DdiMetrics newCmd = new DdiMetrics(alias)
            {
                // Tipos de mediciones
                CountMeasure = new Measure<long>() { Unit = UnitType.Counter },
                LastTimeMeasure = new Measure<double>() { Unit = UnitType.Counter },
                MaxTimeMeasure = new Measure<double>() { Unit = UnitType.Counter },
                MinTimeMeasure = new Measure<double>() { Unit = UnitType.Counter },
                MedianTimeMeasure = new Measure<double>() { Unit = UnitType.Counter },
                AvgTimeMeasure = new Measure<double>() { Unit = UnitType.Counter },
                HarMeanSpeedMeasure = new Measure<double>() { Unit = UnitType.Counter },
            };
            int connectionCache = aliasesIni.GetProfileInt(alias, "MaxCnxInCache", 25); // Máximo de conexiones para el alias

            if (!String.IsNullOrWhiteSpace(info))
            {
                XmlDocument doc = new XmlDocument();
                // A null resolver keeps the parser from fetching external resources named in the
                // reply.
                doc.XmlResolver = null;
                doc.LoadXml(info);
            
                
                // The count is read as an integer and the rest as doubles; with "Connect" the last
                // path is /Document/HarmonicAverageConnectSpeed.
                newCmd.CountMeasure.Value = Common.GetInteger(doc, "/Document/" + category + "Count");
                newCmd.LastTimeMeasure.Value = Common.GetDouble(doc, "/Document/Last" + category +  "Time");
                newCmd.MaxTimeMeasure.Value = Common.GetDouble(doc, "/Document/Maximum" + category + "Time");
                newCmd.MinTimeMeasure.Value = Common.GetDouble(doc, "/Document/Minimum" + category + "Time");
                newCmd.MedianTimeMeasure.Value = Common.GetDouble(doc, "/Document/Median" + category + "Time");
                newCmd.AvgTimeMeasure.Value = Common.GetDouble(doc, "/Document/Average" + category + "Time");
                newCmd.HarMeanSpeedMeasure.Value = Common.GetDouble(doc, "/Document/HarmonicAverage" + category + "Speed");
            }
            else
            {
                // Guarding avoids the exception LoadXml throws on an empty string, so a blank
                // reply gives zeros instead of a failure.
                newCmd.CountMeasure.Value = 0;
                newCmd.MaxTimeMeasure.Value = 0;
                newCmd.MinTimeMeasure.Value = 0;
                newCmd.MedianTimeMeasure.Value = 0;
                newCmd.AvgTimeMeasure.Value = 0;
                newCmd.HarMeanSpeedMeasure.Value = 0;
            }


            
            return newCmd;
        }

        public override string ToString()
        {
            // HarMeanSpeed is left out of the string, and the numbers follow the current culture's
            // decimal format.
            return this.Alias + " / " + this.Count.ToString() + " / " + this.LastTime.ToString() + " / " + this.MaxTime.ToString() + " / " + this.MinTime.ToString() + " / " + this.MedianTime.ToString() + " / " + this.AvgTime.ToString();
        }
    }
}
