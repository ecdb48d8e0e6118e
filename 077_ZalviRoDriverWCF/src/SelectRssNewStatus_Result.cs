/*
 * Row class recording, per RSS item id and user, whether the item was browsed and whether it is
 * hidden.
 */
namespace ZalviRo.Driver.WCF
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.SqlClient;
    
public class SelectRssNewStatus_Result
{

    public int RssID { get; set; }

    public string User { get; set; }

    public bool Browsed { get; set; }

    public bool Hidden { get; set; }

}

}
