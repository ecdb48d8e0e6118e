namespace ZalviRo.Driver.WCF
{
    using System;
    using System.Collections.Generic;
    
    public partial class HomePages
    {
        public int CompanyID { get; set; }
        public string User { get; set; }
        public string Title { get; set; }
        public string URL { get; set; }
        public int Position { get; set; }
        public string Target { get; set; }
        public bool Display { get; set; }
        public byte[] Thumbnail { get; set; }
        public string PageType { get; set; }
    }
}
