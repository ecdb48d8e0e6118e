namespace ZalviRo.Driver.WCF
{
    using System;
    using System.Collections.Generic;
    
    /// <summary>
    /// Rights table as CnDBAIEntitiesInsertIdentity maps it: RightID is written by the caller, not generated.
    /// </summary>
    public partial class RightII
    {
        public int RightID { get; set; }
        public string RightName { get; set; }
        public string Description { get; set; }
        public string ResourcesType { get; set; }
    }
}
