/*
 * Company entity for the insert-identity context, with the same scalar columns as Companies but
 * only Menus and ModParams collections, both created empty by the constructor so new instances can
 * take related rows at once.
 */
namespace ZalviRo.Driver.WCF
{
    using System;
    using System.Collections.Generic;
    
    public partial class CompanyII
    {
        public CompanyII()
        {
            this.Menus = new HashSet<MenuII>();
            ModParams = new HashSet<ModParamII>();
        }
    
        public int CompanyID { get; set; }
        public string CompanyName { get; set; }
        public string Description { get; set; }
        public bool Actived { get; set; }
        public bool IsDefault { get; set; }
        public Nullable<int> dwReserved { get; set; }
    
        public virtual ICollection<MenuII> Menus { get; set; }
        public virtual ICollection<ModParamII> ModParams { get; set; }
    }
}
