/*
 * Entity for one company row: its scalar columns plus navigation collections to its Menus,
 * ModParam, User_Domains, Users and DDI rows.
 */
namespace ZalviRo.Driver.WCF
{
    using System;
    using System.Collections.Generic;
    
    public partial class Companies
    {
        /// <summary>
        /// The collections start empty, so code can add related rows to a new company without null
        /// checks; Entity Framework fills them for loaded rows.
        /// </summary>
        public Companies()
        {
            this.Menus = new HashSet<Menus>();
            this.ModParam = new HashSet<ModParam>();
            this.User_Domains = new HashSet<User_Domains>();
            this.Users = new HashSet<Users>();
            this.DDI = new HashSet<DDI>();
        }
    
        public int CompanyID { get; set; }
        public string CompanyName { get; set; }
        public string Description { get; set; }
        public bool Actived { get; set; }
        public bool IsDefault { get; set; }
        public Nullable<int> dwReserved { get; set; }
    
        public virtual ICollection<Menus> Menus { get; set; }
        public virtual ICollection<ModParam> ModParam { get; set; }
        public virtual ICollection<User_Domains> User_Domains { get; set; }
        public virtual ICollection<Users> Users { get; set; }
        public virtual ICollection<DDI> DDI { get; set; }
    }
}
