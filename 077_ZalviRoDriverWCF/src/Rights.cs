namespace ZalviRo.Driver.WCF
{
    using System;
    using System.Collections.Generic;
    
    public partial class Rights
    {
        public Rights()
        {
            this.UserRights = new HashSet<UserRights>();
            this.UserDomainRights = new HashSet<UserDomainRights>();
        }
    
        public int RightID { get; set; }
        public string RightName { get; set; }
        public string Description { get; set; }
        public string ResourcesType { get; set; }
    
        public virtual ICollection<UserRights> UserRights { get; set; }
        public virtual ICollection<UserDomainRights> UserDomainRights { get; set; }
    }
}
