namespace ZalviRo.Data.Ddi.Common
{
    using System;

    /// <summary>
    /// What a driver tells its host about one connection: its driver id, the levels of its table paths
    /// (catalog.schema.table...), the separator of each level, its small-parser rules and capabilities.
    /// Returned by DdiXImplHelper.getConnectionInfos and read back by GetInfo.
    /// </summary>
    public class DdiConnectionInfos
    {
        /// <summary>
        /// Driver ids. 0 (None) is what an alias without DDI_Id reads as; the others follow in the order
        /// the option catalogs (Infos) and the drivers list them.
        /// </summary>
        public enum DdiIds : short
        {
            None = 0,
            MI_DDI_ID_DEFAULT,
            MI_DDI_ID_AP4,
            MI_DDI_ID_DDID7DCC,
            MI_DDI_ID_DDID7WFS,
            MI_DDI_ID_DDID7WFV,
            MI_DDI_ID_DRDA,
            MI_DDI_ID_DSS,
            MI_DDI_ID_IP4,
            MI_DDI_ID_ODBC,
            MI_DDI_ID_SEC,
            MI_DDI_ID_DDIX2DDI,
            MI_DDI_ID_TERADATA,
            MI_DDI_ID_SQL,
            MI_DDI_ID_WEBSERVICES,
            Sap,
            MSSQL,
            SQLServer2008,
            ADOMD,
            powerbi,
            id_BigQuery,
            ddiM3,
            fctWebServices,
            TM1_9,
            DDIDB_DRIVER_RENRINO,
            BUILPRJMOD,
        }

        /// <summary>
        /// GetInfo codes that drivers ask each other directly (same values as GetInfoEnum).
        /// </summary>
        public enum Misc : uint
        {
            connected = GetInfoEnum.MI_GETINFO_CONNECTED,
            sap_mode = GetInfoEnum.MI_DDIWEBSERVICES_GETINFO_IS_SAP,
        }

        public DdiIds DDIId { get; set; }
        public int MinLevel { get; set; }
        public int MaxLevel { get; set; }
        /// <summary>
        /// One separator per level: Separators[i] stands between level i and i + 1.
        /// </summary>
        public char[] Separators { get; set; }
        public DdiSmallParserRules ParserRules { get; set; }
        public CapabilitySource Capabilities { get; set; }
        /// <summary>
        /// Dates are written like numbers (unquoted) in the SQL the driver receives (GetInfo DATE_LIKE_NUM).
        /// </summary>
        public bool DateLikeNum { get; set; }
        /// <summary>Formats of the dates and timestamps the driver returns (set by 048 and 109).</summary>
        public string NativeDateFormat { get; set; }
        public string NativeTimeStampFormat { get; set; }

        public DdiConnectionInfos()
        {
            DDIId = DdiIds.MI_DDI_ID_DEFAULT;
            MinLevel = 1;
            MaxLevel = 1;
            Separators = new char[] { '.' };
            ParserRules = new DdiSmallParserRules();
            Capabilities = new CapabilitySource();
        }
    }
}
