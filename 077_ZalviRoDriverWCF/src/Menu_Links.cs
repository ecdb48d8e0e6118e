namespace ZalviRo.Driver.WCF
{
    using System;
    using System.Collections.Generic;
    
    public partial class Menu_Links
    {
        public int CompanyID { get; set; }
        public string User_Domain { get; set; }
        public int MenuID { get; set; }
        public Nullable<int> dwReserved1 { get; set; }
        public Nullable<int> dwReserved2 { get; set; }
        public string szReserved1 { get; set; }
        public string szReserved2 { get; set; }
    
        public virtual Menus Menus { get; set; }
        public virtual User_Domains User_Domains { get; set; }
    }
}
