/*
 * Plain data record with no behaviour, holding a company ID, user, a base and a last query string,
 * title, item type and an export timestamp.
 */
using System;

#pragma warning disable 1591

namespace ZalviRo.Driver.WCF
{
    public partial class LastExports
    {
        public int companyID { get; set; }
        public string user { get; set; }
        public string baseQueryString { get; set; }
        public string lastQueryString { get; set; }
        public string title { get; set; }
        public DateTime dtExport { get; set; }
        public string typeItem { get; set; }
    }
}
