namespace ZalviRo.Driver.WCF
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// ModParam table as CnDBAIEntitiesInsertIdentity maps it: N_ is written by the caller, not generated.
    /// </summary>
    public partial class ModParamII
    {
        public int N_ { get; set; }
        public int CompanyID { get; set; }
        public string Model { get; set; }
        public string ParamName { get; set; }
        public string Description { get; set; }
    
        public virtual CompanyII Company { get; set; }
    }
}
