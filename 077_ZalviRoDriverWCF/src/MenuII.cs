/*
 * Plain data record for one menu entry of a company: its IDs, path, description, an optional type
 * and four reserved slots, plus a virtual Company navigation property.
 */
using System;

#pragma warning disable 1591

namespace ZalviRo.Driver.WCF
{
    public partial class MenuII
    {
        public int MenuID { get; set; }
        public int CompanyID { get; set; }
        public string MenuPath { get; set; }
        public string Description { get; set; }
        public Nullable<int> Type { get; set; }
        public Nullable<int> dwReserved1 { get; set; }
        public Nullable<int> dwReserved2 { get; set; }
        public string szReserved1 { get; set; }
        public string szReserved2 { get; set; }
    
        public virtual CompanyII Company { get; set; }
    }
}
