/*
 * Exposes the credential prompt to COM and .NET callers. Each GetCredential overload reaches
 * PasswordsHelper, directly or through another overload, and wraps the PasswordsHelperResult in a
 * ZalviRoCredentialDialogResult. Owners given as an IntPtr or a decimal string are turned into an
 * IWin32Window first. A user cancel comes out of PasswordsHelper as OperationCanceledException.
 * The throwIfCanceled flag, or config.ThrowIfCanceled, decides whether that exception is rethrown
 * or becomes a result with CanceledByUser set.
 */
using ZalviRo.Ookii.Dialogs.Interop;
using ZalviRo.Core.Strings;
using System.Windows.Forms;
using System.Security;
using System.Runtime.InteropServices;
using System;

namespace ZalviRo.Ookii.Dialogs
{
    // See https://stackoverflow.com/questions/15741744/dialog-interface-for-comvisible-assembly
    [ComVisible(true)]
    [Guid("45AAAD23-AC96-40BB-909E-E159BA498967")]
    public class ZalviRoCredentialDialog : IZalviRoCredentialDialog
    {
        /// <summary>
        /// Passes throwIfCanceled as false, so a cancel through this overload returns a result with
        /// CanceledByUser true instead of throwing.
        /// </summary>
        public IZalviRoCredentialDialogResult GetCredential(
            string entry,
            IWin32Window owner = null,
            string baseTarget = "ZalviRo/RENRINO/Login/",
            string forcedUserName = null)
        {
            return GetCredential(entry, owner, baseTarget, false, forcedUserName);
        }

        public IZalviRoCredentialDialogResult GetCredential(
            string entry,
            IWin32Window owner = null,
            string baseTarget = "ZalviRo/RENRINO/Login/",
            bool throwIfCanceled = false,
            string forcedUserName = null)
        {
            IZalviRoCredentialDialogResult o;

            try
            {
                // Only OperationCanceledException is caught; any other failure from showing the
                // dialog or confirming the credentials reaches the caller.
                PasswordsHelperResult data = PasswordsHelper.GetPassword(entry, baseTarget, forcedUserName, owner);

                o = ZalviRoCredentialDialogResult.FromPasswordsHelperResult(data);
            }
            catch (OperationCanceledException)
            {
                // The canceled result keeps UserName, Password and SecurePassword null, so callers
                // must test CanceledByUser before reading them.
                if (throwIfCanceled)
                    throw;
                else
                    o = new ZalviRoCredentialDialogResult { CanceledByUser = true };
            }

            return o;
        }

        public IZalviRoCredentialDialogResult GetCredential(string entry, IntPtr owner, string baseTarget = "ZalviRo/RENRINO/Login/", string forcedUserName = null)
        {
            // NativeWindow.FromHandle returns null when no NativeWindow in this process wraps the
            // handle, and that null is then passed on as the owner.
            IWin32Window win = NativeWindow.FromHandle(owner);

            IZalviRoCredentialDialogResult res = GetCredential(entry, win, baseTarget, forcedUserName);

            return res;
        }

        public IZalviRoCredentialDialogResult GetCredential(
            string entry,
            string baseTarget = "ZalviRo/RENRINO/Login/",
            IWin32Window owner = null,
            string forcedUserName = null)
        {
            // A cancel here is not caught, so OperationCanceledException reaches the caller.
            PasswordsHelperResult data = PasswordsHelper.GetPassword(entry, baseTarget, owner);

            IZalviRoCredentialDialogResult ret = ZalviRoCredentialDialogResult.FromPasswordsHelperResult(data);

            return ret;
        }

        /// <summary>
        /// variant of GetCredential for COM objects that don't support passing the IntPtr notation.
        /// </summary>
        /// <param name="owner">Handle of the parent window, usually in the form of long.Parse(handle)</param>
        /// <param name="baseTarget">see comments at PasswordsHelper.GetPassword()</param>
        public IZalviRoCredentialDialogResult GetCredential2(
            string entry,
            string owner,
            string baseTarget,
            string forcedUserName
            )
        {
            // long.Parse expects a decimal handle such as "132456"; a non-numeric or empty string
            // throws FormatException before any dialog is shown.
            IntPtr winPtr = new IntPtr(long.Parse(owner));

            IZalviRoCredentialDialogResult res = GetCredential(entry, winPtr, baseTarget, forcedUserName);

            return res;
        }

        public string ForcedUserName { get; set; }
        public IZalviRoCredentialDialogResult GetCredential(IZalviRoCredentialDialogConfig config)
        {
            IZalviRoCredentialDialogResult o;

            try
            {
                PasswordsHelperResult data = PasswordsHelper.GetPassword(config);

                o = ZalviRoCredentialDialogResult.FromPasswordsHelperResult(data);
            }
            catch (OperationCanceledException)
            {
                // Same cancel handling as the overload with throwIfCanceled, but the choice comes
                // from the config object.
                if (config.ThrowIfCanceled)
                    throw;
                else
                    o = new ZalviRoCredentialDialogResult { CanceledByUser = true };
            }

            return o;
        }
    }
}
