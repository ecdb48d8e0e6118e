/*
 * Link row joining a user, User_ID, to a user domain within a company, with two reserved numeric
 * and two reserved string slots, and virtual references to both ends.
 */
namespace ZalviRo.Driver.WCF
{
    using System;
    
public class User_Domain_Links
{

    public int CompanyID { get; set; }

    public string User_Domain { get; set; }

    public string User_ID { get; set; }

    public Nullable<int> dwReserved1 { get; set; }

    public Nullable<int> dwReserved2 { get; set; }

    public string szReserved1 { get; set; }

    public string szReserved2 { get; set; }



    public virtual User_Domains User_Domains { get; set; }

    public virtual Users Users { get; set; }

}

}
