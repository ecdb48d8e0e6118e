/*
 * Holds the user id and password used to open the token file. The password is stored as a
 * SecureString and can be read or written as plain text through GetPassword and SetPassword.
 */
namespace ZalviRo.MS.OneDrive
{
    using System;
    using ZalviRo.Core.Strings;
    using System.Runtime.InteropServices;
    using System.Security;

    [ComVisible(true)]
    [Guid("681B30C4-D043-4F8A-8364-850CDE37EBD5")]
    [ComDefaultInterface(typeof(ITokenFilePasswordHelper))]
    public class TokenFilePasswordHelper : ITokenFilePasswordHelper, IDisposable
    {
        public string UserId { get; set; }

        public SecureString Password { get; set; }


        /// <summary>
        /// Returns a plain-text copy of the password, or null when none is set.
        /// </summary>
        public virtual string GetPassword()
        {
            if (Password != null)
            {
                return Password.ToNonSecureString();
            }
            return null; 
        }

        /// <summary>
        /// A null argument leaves any existing password unchanged.
        /// </summary>
        public virtual void SetPassword(string password)
        {
            if (password != null)
            { 
                Password = password.ToSecureString();
            }
        }

        /// <summary>
        /// Holds no unmanaged resources of its own, so there is nothing to release.
        /// </summary>
        public void Dispose()
        { 
        }
    }
}
