/*
 * WCF data contract describing an export: its title, its last query string, its item type as free
 * text, and the date and time of the export.
 */
using System;
using System.Runtime.Serialization;

namespace ZalviRo.Driver.WCF.Secure
{
    /// <summary>
    /// ZalviRoExport
    /// </summary>
    [DataContract]
    public struct ZalviRoExport
    {
        /// <summary>
        /// Export title
        /// </summary>
        [DataMember]
        public String Title;

        [DataMember]
        public String LastQueryString;

        [DataMember]
        public String ItemType;

        [DataMember]
        public DateTime ExportDateTime;
    }
}
