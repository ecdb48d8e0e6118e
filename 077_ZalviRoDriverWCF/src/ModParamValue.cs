namespace ZalviRo.Driver.WCF
{
    using System;
    using System.Collections.Generic;
    
    public partial class ModParamValue
    {
        public int N_ { get; set; }
        public int CompanyID { get; set; }
        public string User_Domain { get; set; }
        public string Value { get; set; }
    
        public virtual ModParam ModParam { get; set; }
        public virtual User_Domains User_Domains { get; set; }
    }
}
