/*
 * Entity for a lock row: an integer id, application and module strings, a time, a user and an
 * integer status.
 */
namespace ZalviRo.Driver.WCF
{
    using System;
    
    public partial class zalviroSecureLock
    {
        public int lockID { get; set; }
        public string lockApp { get; set; }
        public string lockModule { get; set; }
        public System.DateTime lockTime { get; set; }
        public string user { get; set; }
        public int status { get; set; }
    }
}
