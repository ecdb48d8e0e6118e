namespace ZalviRo.Driver.WCF
{
    using System;
    using System.Collections.Generic;
    
    public partial class Menus
    {
        public Menus()
        {
            this.Menu_Links = new HashSet<Menu_Links>();
        }
    
        public int MenuID { get; set; }
        public int CompanyID { get; set; }
        public string MenuPath { get; set; }
        public string Description { get; set; }
        public Nullable<int> Type { get; set; }
        public Nullable<int> dwReserved1 { get; set; }
        public Nullable<int> dwReserved2 { get; set; }
        public string szReserved1 { get; set; }
        public string szReserved2 { get; set; }
    
        public virtual Companies Companies { get; set; }
        public virtual ICollection<Menu_Links> Menu_Links { get; set; }
    }
}
