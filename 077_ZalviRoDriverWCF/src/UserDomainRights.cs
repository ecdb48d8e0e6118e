namespace ZalviRo.Driver.WCF
{
    using System;
    using System.Collections.Generic;
    
    public partial class UserDomainRights
    {
        public int RightID { get; set; }
        public int CompanyID { get; set; }
        public string UserDomain { get; set; }
        public string Action { get; set; }
        public string Resources { get; set; }
    
        public virtual Rights Rights { get; set; }
        public virtual User_Domains User_Domains { get; set; }
    }
}
