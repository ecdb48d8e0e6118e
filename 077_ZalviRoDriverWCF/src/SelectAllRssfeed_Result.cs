/*
 * Plain row class for one RSS feed entry: id, publication date, category, title, description,
 * image and link URLs, plus Users and Groups strings. It has auto-properties only and no behavior.
 */
namespace ZalviRo.Driver.WCF
{
    using System;
    using System.ComponentModel;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.SqlClient;
    
public class SelectAllRssfeed_Result
{

    public int RssID { get; set; }

    public System.DateTime Pubdate { get; set; }

    public string Category { get; set; }

    public string Title { get; set; }

    public string Description { get; set; }

    public string ImageUrl { get; set; }

    public string Link { get; set; }

    public string Users { get; set; }

    public string Groups { get; set; }

}

}
