/*
 * A user domain within a company: its name, description, optional Supervisor and Actived flags and
 * reserved slots. It also holds virtual references to its company and to five related collections,
 * namely data domain paths, menu links, parameter values, user links and domain rights.
 */
namespace ZalviRo.Driver.WCF
{
    using System;
    using System.Collections.Generic;
    
public class User_Domains
{

    /// <summary>
    /// Starts each of the five collections as an empty HashSet so children can be added at once;
    /// Companies stays null until assigned.
    /// </summary>
    public User_Domains()
    {

        this.Data_Domain_Paths = new HashSet<Data_Domain_Paths>();

        this.Menu_Links = new HashSet<Menu_Links>();

        this.ModParamValue = new HashSet<ModParamValue>();

        this.User_Domain_Links = new HashSet<User_Domain_Links>();

        this.UserDomainRights = new HashSet<UserDomainRights>();

    }


    public int CompanyID { get; set; }

    public string User_Domain { get; set; }

    public string Description { get; set; }

    /// <summary>
    /// Null here is a third state, distinct from false, so check HasValue before reading.
    /// </summary>
    public Nullable<bool> Supervisor { get; set; }

    public Nullable<bool> Actived { get; set; }

    public Nullable<int> dwReserved1 { get; set; }

    public Nullable<int> dwReserved2 { get; set; }

    public string szReserved1 { get; set; }

    public string szReserved2 { get; set; }



    public virtual Companies Companies { get; set; }

    public virtual ICollection<Data_Domain_Paths> Data_Domain_Paths { get; set; }

    public virtual ICollection<Menu_Links> Menu_Links { get; set; }

    public virtual ICollection<ModParamValue> ModParamValue { get; set; }

    public virtual ICollection<User_Domain_Links> User_Domain_Links { get; set; }

    public virtual ICollection<UserDomainRights> UserDomainRights { get; set; }

}

}
