using ZalviRo.Core.Strings;
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ZalviRo.Google.InfraStructure
{
    /// <summary>
    /// Provide robust token file password management / persistence, also
    /// for NON INTERACTIVE software
    /// </summary>
    [ComVisible(true)]
    [Guid("F2AEAC6F-D9DB-4732-AFC9-68C38A923B11")]
    [ComDefaultInterface(typeof(ZalviRo.Google.InfraStructure.ITokenFilePasswordHelper))]
    public class TokenFilePasswordHelper : ITokenFilePasswordHelper, IDisposable
    {
        public string UserId { get; set; }

        /// <summary>
        /// The current password is always null or a valid value. It's never an empty string.
        /// </summary>
        /// <value>The password.</value>
        public SecureString Password { get; set; }

        /// <summary>
        /// Optional customisation for persistence
        /// </summary>
        public virtual string GetPassword()
        {
            // Callers get a plain managed string copy of the secret.
            if (Password != null)
                return Password.ToNonSecureString();
            return null;
        }

        /// <summary>
        /// Save a value for password
        /// </summary>
        /// <param name="password">if null, will call ClearPassword</param>
        public virtual void SetPassword(string password)
        {
            // Clearing first disposes the previous SecureString, so a null argument simply leaves
            // Password null.
            ClearPassword();
            if (password != null)
                Password = password.ToSecureString(false);

        }

        /// <summary>
        /// Clear the current value of password
        /// </summary>
        public virtual void ClearPassword()
        {
            if (Password != null)
            {
                // Disposing before dropping the reference clears the secret's buffer now instead
                // of at finalization.
                Password.Dispose();
                Password = null;
            }
        }

        /// <summary>
        /// Swallows any exception so that disposal never throws. Afterwards Password is null.
        /// </summary>
        public void Dispose()
        {
            try
            {
                ClearPassword();
            }
            catch (Exception)
            {
            }
        }
    }
}
