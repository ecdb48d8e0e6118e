namespace ZalviRo.Driver.WCF
{
    using System;
    using System.Collections.Generic;
    
    public partial class ModParamUserValue
    {
        public int N_ { get; set; }
        public int CompanyID { get; set; }
        public string User_ID { get; set; }
        public string Value { get; set; }
    
        public virtual ModParam ModParam { get; set; }
        public virtual Users Users { get; set; }
    }
}
