/*
 * Plain data record with no behaviour, holding a company ID, user, query string, title, file type
 * and a display timestamp.
 */
using System;

#pragma warning disable 1591

namespace ZalviRo.Driver.WCF
{
    public partial class LastDocuments
    {
        public int companyID { get; set; }
        public string user { get; set; }
        public string queryString { get; set; }
        public string title { get; set; }
        public DateTime dtDisplay { get; set; }
        public string fileType { get; set; }
    }
}
