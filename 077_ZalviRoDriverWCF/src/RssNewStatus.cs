namespace ZalviRo.Driver.WCF
{
    using System;
    using System.Collections.Generic;
    
    public partial class RssNewStatus
    {
        public int RssID { get; set; }
        public string User { get; set; }
        public bool Browsed { get; set; }
        public bool Hidden { get; set; }
    }
}
