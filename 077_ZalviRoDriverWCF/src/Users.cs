/*
 * A user record within a company: the ID, last name, password, department, postal address and
 * phone, an optional Actived flag and reserved slots. It also holds a virtual reference to its
 * company and four related collections, namely parameter values, domain links, rights and
 * passwords.
 */
namespace ZalviRo.Driver.WCF
{
    using System;
    using System.Collections.Generic;
    
public class Users
{

    /// <summary>
    /// Starts all four collections as empty HashSets so children can be added at once; Companies
    /// stays null until assigned.
    /// </summary>
    public Users()
    {

        this.ModParamUserValue = new HashSet<ModParamUserValue>();

        this.User_Domain_Links = new HashSet<User_Domain_Links>();

        this.UserRights = new HashSet<UserRights>();

        this.Passwords = new HashSet<Passwords>();

    }


    public int CompanyID { get; set; }

    public string User_ID { get; set; }

    public string Last_Name { get; set; }

    public string Password { get; set; }

    public string Departement { get; set; }

    public string Address_1 { get; set; }

    public string Address_2 { get; set; }

    public string Phone { get; set; }

    public string Zip_Code { get; set; }

    public string City { get; set; }

    public string Country { get; set; }

    /// <summary>
    /// Null is a distinct state from false, so check HasValue before reading.
    /// </summary>
    public Nullable<bool> Actived { get; set; }

    public Nullable<int> dwReserved1 { get; set; }

    public Nullable<int> dwReserved2 { get; set; }

    public string szReserved1 { get; set; }

    public string szReserved2 { get; set; }



    public virtual Companies Companies { get; set; }

    public virtual ICollection<ModParamUserValue> ModParamUserValue { get; set; }

    public virtual ICollection<User_Domain_Links> User_Domain_Links { get; set; }

    public virtual ICollection<UserRights> UserRights { get; set; }

    public virtual ICollection<Passwords> Passwords { get; set; }

}

}
