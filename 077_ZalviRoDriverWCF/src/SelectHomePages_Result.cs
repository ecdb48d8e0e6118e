/*
 * Has the same properties as SelectHomePage_Result: a user's title, URL, position, target, display
 * flag and thumbnail bytes, declared as its own type.
 */
namespace ZalviRo.Driver.WCF
{
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.SqlClient;
    
public class SelectHomePages_Result
{

    public string User { get; set; }

    public string Title { get; set; }

    public string URL { get; set; }

    public int Position { get; set; }

    public string Target { get; set; }

    public bool Display { get; set; }

    public byte[] Thumbnail { get; set; }

}

}
