/*
 * Result object returned through IZalviRoCredentialDialogResult. It holds the three credential
 * values taken from a PasswordsHelperResult, plus a CanceledByUser flag that
 * ZalviRoCredentialDialog sets on its cancel paths.
 */
using ZalviRo.Ookii.Dialogs.Interop;
using ZalviRo.Core.Strings;
using System.Windows.Forms;
using System.Security;
using System.Runtime.InteropServices;
using System;

namespace ZalviRo.Ookii.Dialogs
{
    /// <summary>
    /// The class is internal; COM and .NET callers see it only through
    /// IZalviRoCredentialDialogResult.
    /// </summary>
    [ComVisible(true)]
    [Guid("BF67CFB6-65CF-4E24-B08D-7C9EC1363082")]
    class ZalviRoCredentialDialogResult : IZalviRoCredentialDialogResult
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public SecureString SecurePassword { get; set; }
        public bool CanceledByUser { get; set; }

        // helpers
        public static ZalviRoCredentialDialogResult FromPasswordsHelperResult(PasswordsHelperResult data)
        {
            // Assigns the three values and leaves CanceledByUser at false; a null data throws
            // NullReferenceException.
            ZalviRoCredentialDialogResult o = new ZalviRoCredentialDialogResult
            {
                UserName = data.UserName,
                Password = data.Password,
                SecurePassword = data.SecurePassword,
            };

            return o;
        }
    }
}
