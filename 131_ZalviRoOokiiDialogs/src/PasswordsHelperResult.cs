/*
 * Plain data holder for a user name and its password, both as a string and as a SecureString,
 * filled by the credential helpers.
 */
using ZalviRo.Ookii.Dialogs.Interop;

using System.Security;

namespace ZalviRo.Ookii.Dialogs
{
    /// <summary>
    /// C# friendly version (non-COM) based on Ookii.Dialogs.PasswordDialog.
    /// </summary>
    public class PasswordsHelperResult
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public SecureString SecurePassword { get; set; }

        /// <summary>
        /// Assigns the three credential properties as they are; a null nc fails with
        /// NullReferenceException on the first property read.
        /// </summary>
        public static PasswordsHelperResult FromNetworkCredential(System.Net.NetworkCredential nc)
        {
            PasswordsHelperResult o = new PasswordsHelperResult
            {
                UserName = nc.UserName,
                Password = nc.Password,
                SecurePassword = nc.SecurePassword,
            };

            return o;
        }
    }
}
