namespace ZalviRo.Driver.WCF
{
    using System;
    using System.Collections.Generic;
    
    public partial class Rssfeed
    {
        public int RssID { get; set; }
        public System.DateTime Pubdate { get; set; }
        public string Title { get; set; }
        public string Link { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public string Category { get; set; }
        public Nullable<int> CompanyID { get; set; }
        public string Groups { get; set; }
        public string Users { get; set; }
    }
}
