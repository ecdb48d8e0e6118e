/*
 * Holds a user ID and a password kept as a SecureString. The string constructor converts the
 * password, then wipes the source string in a finally block when asked to, so the wipe runs even
 * if conversion throws. The SecureString constructor stores the given instance as is.
 */
using System.Security;
using ZalviRo.Core.Strings;

namespace ZalviRo.TabularData.Credentials
{
    public class Credentials : ICredentials, IUserPasswordCredentials
    {
        public Credentials() { }
        public Credentials(string userId, string password, bool wipePassword = true)
        {
            try
            {
                this.UserID = userId;
                this.Password = password.ToSecureString(true);
            }
            finally
            {
                if (password != null && wipePassword)
                    password.Wipe();
            }
        }

        public Credentials(string userId,SecureString password)
        {
            this.UserID = userId;
            this.Password = password;
        }
        public string UserID { get; set; }
        public SecureString Password { get; set; }

        public string ExternallyIdentifiedUserString { get; set; }
    }
}
