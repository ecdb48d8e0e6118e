/*
 * DDI entity whose password is split over two columns: SetPwd stores a value of up to 1024
 * characters in Pwd and a longer one in LongPassword, clearing the other, and GetPwd reads
 * whichever is set. The other members map columns and the relations to its company, paths and
 * passwords.
 */
namespace ZalviRo.Driver.WCF
{
    using System;
    using System.Collections.Generic;
    
    public partial class DDI
    {

        /// <summary>
        /// Example: a 1024-character value goes to Pwd, a 1025-character value goes to
        /// LongPassword, and null clears both.
        /// </summary>
        public void SetPwd(string pwd)
        {
            if (pwd == null)
            {
                Pwd = null;
                LongPassword = null;
                return;
            }
            
            if (pwd.Length <= 1024)
            {
                Pwd = pwd;
                LongPassword = null;
                return;
            }
            
            Pwd = null;
            LongPassword = pwd;
        }

        public string GetPwd()
        {
            // Pwd wins when both were set directly through the properties, and with both null the
            // result is null.
            return ((Pwd == null) ? LongPassword : Pwd);
        }

        public DDI()
        {
            // The collections start empty, so new instances can take related rows without null
            // checks.
            this.Data_Domain_Paths = new HashSet<Data_Domain_Paths>();
            this.Passwords = new HashSet<Passwords>();
        }
    
        public string Alias_DDI { get; set; }
        public int CompanyID { get; set; }
        public Nullable<bool> AllowDA { get; set; }
        public Nullable<bool> Locked { get; set; }
        public Nullable<int> NbMaxSilmultaneousUser { get; set; }
        public Nullable<bool> UseUniqueIDPwd { get; set; }
        public string UserID { get; set; }
        public string Pwd { get; set; }
        public Nullable<bool> AlwaysUseDDP { get; set; }
        public Nullable<int> dwReserved1 { get; set; }
        public Nullable<int> dwReserved2 { get; set; }
        public string szReserved1 { get; set; }
        public string szReserved2 { get; set; }
        public Nullable<int> ddiid { get; set; }
        public Nullable<bool> SecuredConfiguration { get; set; }
        public Nullable<bool> RunInServerProcess { get; set; }
        public Nullable<bool> UseWindowsProcess { get; set; }
        public string LongPassword { get; set; }
    
        public virtual Companies Companies { get; set; }
        public virtual ICollection<Data_Domain_Paths> Data_Domain_Paths { get; set; }
        public virtual ICollection<Passwords> Passwords { get; set; }
    }
}
