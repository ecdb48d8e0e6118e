/*
 * Entity for a stored login and password tied to a user and a DDI entry; it splits the password
 * over Password and LongPassword by length in the same way DDI does.
 */
namespace ZalviRo.Driver.WCF
{
    using System;
    
    public partial class Passwords
    {

        public Passwords()
        {
        }

        /// <summary>
        /// Values of up to 1024 characters go to Password and longer ones to LongPassword, and the
        /// unused column is cleared so GetPassword picks the right one; null clears both.
        /// </summary>
        public void SetPassword(string password)
        {
            if (password == null)
            {
                Password = null;
                LongPassword = null;
                return;
            }
            
            if (password.Length <= 1024)
            {
                Password = password;
                LongPassword = null;
                return;
            }
            
            Password = null;
            LongPassword = password;
        }

        public string GetPassword()
        {
            // Password wins if both were filled directly through the properties.
            return ((Password == null) ? LongPassword : Password);
        }


        public int CompanyID { get; set; }
        public string User_ID { get; set; }
        public string Alias_DDI { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public Nullable<int> dwReserved1 { get; set; }
        public Nullable<int> dwReserved2 { get; set; }
        public string szReserved1 { get; set; }
        public string szReserved2 { get; set; }
        public string LongPassword { get; set; }
    
        public virtual Users Users { get; set; }
        public virtual DDI DDI { get; set; }
    }
}
