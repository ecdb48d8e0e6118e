namespace ZalviRo.Driver.WCF
{
    using System;
    using System.Collections.Generic;
    
    public partial class Data_Domain_Paths
    {
        public int CompanyID { get; set; }
        public string User_Domain { get; set; }
        public string Alias_DDI { get; set; }
        public string Path_DDI { get; set; }
        public string Remarks { get; set; }
        public Nullable<int> dwReserved1 { get; set; }
        public Nullable<int> dwReserved2 { get; set; }
        public string szReserved1 { get; set; }
        public string szReserved2 { get; set; }
    
        public virtual DDI DDI { get; set; }
        public virtual User_Domains User_Domains { get; set; }
    }
}
