/*
 * Shows a Windows credential prompt through the Ookii CredentialDialog and returns the user name
 * and password, either from direct arguments or from a COM-visible config object. Calls from
 * ZalviRoCredentialDialog go to PasswordsHelper.GetPassword. It builds a target from a base target
 * plus an entry, shows the dialog with an owner window, and throws OperationCanceledException
 * unless the result is OK. Most ZalviRoCredentialDialog overloads turn that exception into a
 * result with CanceledByUser set, or rethrow it when asked, and copy successful
 * PasswordsHelperResult values into ZalviRoCredentialDialogResult.
 * PasswordsHelper.GetPasswordWithoutGUI reads a stored credential for the same kind of target
 * without showing any window.
 */
using System.Windows.Forms;
using ZalviRo.Core;
using ZalviRo.Core.Strings;
using ZalviRo.Core.Forms;
using Ookii.Dialogs;
using System.Runtime.InteropServices;
using System.Net;
using System.Security;
using ZalviRo.Ookii.Dialogs.Interop;
using System;
using System.Collections.Generic;

namespace ZalviRo.Ookii.Dialogs
{
    /// <summary>
    /// COM-visible with a fixed class id, so unmanaged clients can create it and call the overloads
    /// that take the owner handle as IntPtr or as a string, or that take a config object.
    /// </summary>
    [ComVisible(true)]
    [Guid("45AAAD23-AC96-40BB-909E-E159BA498967")]
    public class ZalviRoCredentialDialog : IZalviRoCredentialDialog
    {
        public string ForcedUserName { get; set; }

        /// <summary>
        /// Same as the next overload with throwIfCanceled false, so a cancel comes back as a result
        /// with CanceledByUser true instead of an exception.
        /// </summary>
        public IZalviRoCredentialDialogResult GetCredential(string entry, IWin32Window owner = null, string baseTarget = "ZalviRo/RENRINO/Login/", string forcedUserName = null)
        {
            return GetCredential(entry, owner, baseTarget, false, forcedUserName);
        }

        /// <summary>
        /// Wraps PasswordsHelper.GetPassword. On OK it returns a filled result. On any other dialog
        /// result the OperationCanceledException is either rethrown, when throwIfCanceled is set,
        /// or turned into a result with CanceledByUser true and null user name and passwords.
        /// </summary>
        public IZalviRoCredentialDialogResult GetCredential(string entry, IWin32Window owner = null, string baseTarget = "ZalviRo/RENRINO/Login/", bool throwIfCanceled = false, string forcedUserName = null)
        {
            IZalviRoCredentialDialogResult result;

            try
            {
                var res = PasswordsHelper.GetPassword(entry, baseTarget, forcedUserName, owner);

                result = ZalviRoCredentialDialogResult.FromPasswordsHelperResult(res);
            }
            catch (OperationCanceledException e)
            {
                if (throwIfCanceled)
                    throw;

                result = new ZalviRoCredentialDialogResult() { CanceledByUser = true };
            }

            return result;
        }

        /// <summary>
        /// Lets callers pass a raw window handle; it goes through the first overload, so a cancel
        /// never throws from here.
        /// </summary>
        public IZalviRoCredentialDialogResult GetCredential(string entry, IntPtr owner, string baseTarget = "ZalviRo/RENRINO/Login/", string forcedUserName = null)
        {
            // The handle is wrapped as it is, so a window of another process or of native code
            // also owns the dialog.
            var _owner = new Win32Window(owner);
            var result = this.GetCredential(entry, _owner, baseTarget, forcedUserName);

            return result;
        }

        /// <summary>
        /// Unlike the other overloads this one has no catch, so a cancelled dialog reaches the
        /// caller as OperationCanceledException. The argument order also differs: baseTarget comes
        /// before owner.
        /// </summary>
        public IZalviRoCredentialDialogResult GetCredential(string entry, string baseTarget = "ZalviRo/RENRINO/Login/", IWin32Window owner = null, string forcedUserName = null)
        {
            var res = PasswordsHelper.GetPassword(entry, baseTarget, forcedUserName, owner);

            var result = ZalviRoCredentialDialogResult.FromPasswordsHelperResult(res);

            return result;
        }

        /// <summary>
        /// Takes the owner handle as a decimal string, e.g. "655360" becomes IntPtr 655360.
        /// long.Parse throws for null, non-numeric or out-of-range text before any dialog appears.
        /// </summary>
        public IZalviRoCredentialDialogResult GetCredential2(string entry, string owner, string baseTarget, string forcedUserName)
        {
            IntPtr _owner = new IntPtr(long.Parse(owner));
            var result = this.GetCredential(entry, _owner, baseTarget, forcedUserName);

            return result;
        }

        /// <summary>
        /// Same cancel handling as the throwIfCanceled overload, with the flag read from
        /// config.ThrowIfCanceled.
        /// </summary>
        public IZalviRoCredentialDialogResult GetCredential(IZalviRoCredentialDialogConfig config)
        {
            IZalviRoCredentialDialogResult result;

            try
            {
                var res = PasswordsHelper.GetPassword(config);

                result = ZalviRoCredentialDialogResult.FromPasswordsHelperResult(res);
            }
            catch (OperationCanceledException e)
            {
                if (config.ThrowIfCanceled)
                    throw;

                result = new ZalviRoCredentialDialogResult() { CanceledByUser = true };
            }

            return result;
        }
    }

    /// <summary>
    /// Settings bag for GetCredential(config). It implements both config interfaces, so its Title
    /// property is applied to the dialog.
    /// </summary>
    [ComVisible(true)]
    [Guid("079966D7-3FB6-42FA-8EA0-F6F2D874F190")]
    public class ZalviRoCredentialDialogConfig : IZalviRoCredentialDialogConfig2, IZalviRoCredentialDialogConfig
    {
        public string Title { get; set; }
        public string Entry { get; set; }
        public string BaseTarget { get; set; }
        public string ForcedUserName { get; set; }
        public bool AllowLatestSystemDialog { get; set; }
        public Object Owner { get; set; }
        public string MainInstruction { get; set; }
        public bool ShowSaveCheckBox { get; set; }
        public bool ShowUIForSavedCredentials { get; set; }
        public bool ThrowIfCanceled { get; set; }

        /// <summary>
        /// Defaults match the fixed values used by the argument-based path. BaseTarget, Entry and
        /// Owner start null; a null BaseTarget concatenates as empty, so the target is the entry
        /// alone.
        /// </summary>
        public ZalviRoCredentialDialogConfig()
        {
            this.MainInstruction = "Enter login info";
            this.ShowSaveCheckBox = true;
            this.ShowUIForSavedCredentials = true;
        }
    }

    [ComVisible(true)]
    [Guid("BF67CFB6-65CF-4E24-B08D-7C9EC1363082")]
    class ZalviRoCredentialDialogResult : IZalviRoCredentialDialogResult
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public SecureString SecurePassword { get; set; }

        public bool CanceledByUser { get; set; }

        /// <summary>
        /// Copies the three credential fields; CanceledByUser stays false, which marks a successful
        /// prompt.
        /// </summary>
        public static ZalviRoCredentialDialogResult FromPasswordsHelperResult(PasswordsHelperResult data)
        {
            var result = new ZalviRoCredentialDialogResult()
            {
                UserName = data.UserName,
                Password = data.Password,
                SecurePassword = data.SecurePassword
            };

            return result;
        }
    }

    /// <summary>
    /// Static helpers that either run the credential dialog or read the credential store, for a
    /// target built from a base target and an entry.
    /// </summary>
    public class PasswordsHelper
    {
        /// <summary>
        /// The IntPtr overloads wrap the handle in Win32Window and forward to the IWin32Window
        /// overloads; this one passes no forced user name.
        /// </summary>
        public static PasswordsHelperResult GetPassword(string entry, IntPtr owner, string baseTarget = "ZalviRo/RENRINO/Login/")
        {
            var _owner = new Win32Window(owner);
            return GetPassword(entry, baseTarget, _owner);
        }

        public static PasswordsHelperResult GetPassword(string entry, string forcedUserName, IntPtr owner, string baseTarget = "ZalviRo/RENRINO/Login/")
        {
            var _owner = new Win32Window(owner);
            return GetPassword(entry, baseTarget, forcedUserName, _owner);
        }

        /// <summary>
        /// Null stays null, since ?. gives null and null == true is false. Only an entry starting
        /// with "/" goes through SmartSubString(1); any other entry is returned unchanged.
        /// </summary>
        private static string BuildEntry(string entry)
        {
            if (entry?.StartsWith("/") == true)
                entry = entry.SmartSubString(1);

            return entry;
        }

        public static PasswordsHelperResult GetPassword(string entry, string baseTarget = "ZalviRo/RENRINO/Login/", IWin32Window owner = null)
        {
            return GetPassword(entry, baseTarget, null, owner);
        }

        /// <summary>
        /// Config-driven counterpart of the argument-based GetPassword below. It uses the same
        /// target building, cancel exception and finally block, but every dialog option comes from
        /// the config.
        /// </summary>
        public static PasswordsHelperResult GetPassword(IZalviRoCredentialDialogConfig config)
        {
            // Title is set only from IZalviRoCredentialDialogConfig2. A config that implements
            // only the older interface keeps the dialog's default title.
            var _config = config as IZalviRoCredentialDialogConfig2;
                
            var dialog = new CredentialDialog();

            try
            {
                if (_config != null)
                {
                    dialog.WindowTitle = _config.Title;
                }

                // A null ForcedUserName leaves the dialog's own value in place rather than
                // assigning null.
                if (config.ForcedUserName != null)
                    dialog.ForcedUserName = config.ForcedUserName;

                dialog.AllowLatestSystemDialog = config.AllowLatestSystemDialog;

                var entry = BuildEntry(config.Entry);

                // Target is BaseTarget followed by the entry after BuildEntry, or by "(default)"
                // when the entry is null. With BaseTarget "ZalviRo/RENRINO/Login/" and entry "Sales"
                // the target is "ZalviRo/RENRINO/Login/Sales"; with a null entry it is
                // "ZalviRo/RENRINO/Login/(default)".
                dialog.Target = config.BaseTarget + (entry ?? "(default)");
                dialog.ShowSaveCheckBox = config.ShowSaveCheckBox;
                dialog.ShowUIForSavedCredentials = config.ShowUIForSavedCredentials;

                dialog.MainInstruction = config.MainInstruction;

                // The target is shown to the user, e.g. "(target = ZalviRo/RENRINO/Login/Sales)".
                dialog.Content = "(target = " + dialog.Target + ")";

                // Owner may arrive as a window object, a decimal string, an IntPtr, an int or a
                // long. Any other type, including null, leaves owner null for ShowDialog.
                IWin32Window owner = null;

                if (config.Owner is IWin32Window)
                    owner = (IWin32Window)config.Owner;
                else if (config.Owner is string)
                    owner = new Win32Window(new IntPtr(long.Parse(config.Owner.ToString())));
                else if (config.Owner is IntPtr)
                    owner = new Win32Window((IntPtr)config.Owner);
                else if (config.Owner is int) {
                    // int and long handles are wrapped directly in Win32Window, as the string and
                    // IntPtr handles above.
                    var _handle = new IntPtr((int)config.Owner);
                    owner = new Win32Window(_handle);
                }
                else if (config.Owner is long)
                {
                    var _handle = new IntPtr((long)config.Owner);
                    owner = new Win32Window(_handle);
                }

                var dr = dialog.ShowDialog(owner);

                // Any result but OK, such as Cancel, ends here. The catching overloads in
                // ZalviRoCredentialDialog map this exception to CanceledByUser.
                if (dr != DialogResult.OK)
                    throw new OperationCanceledException();

                // Reached only after an OK result, and passes true to confirm the entered
                // credentials to the dialog.
                dialog.ConfirmCredentials(true);
                var secPass = dialog.Password.ToSecureString(true);

                var result = new PasswordsHelperResult()
                {
                    UserName = dialog.UserName,
                    Password = dialog.Password,
                    SecurePassword = dialog.Password.ToSecureString(false)
                };

                return result;
            }
            finally
            {
                // Runs on success, cancel and errors alike; the null check skips Wipe when the
                // dialog holds no password.
                if (dialog.Password != null)
                    dialog.Password.Wipe();
            }
        }

        /// <summary>
        /// Argument-based path: the save box and the saved-credential UI are always on and the
        /// instruction is fixed. A null entry maps to the "(default)" target, as in the config
        /// path.
        /// </summary>
        public static PasswordsHelperResult GetPassword(string entry, string baseTarget, string forcedUserName, IWin32Window owner = null)
        {
            var dialog = new CredentialDialog();

            try
            {
                if (forcedUserName != null)
                    dialog.ForcedUserName = forcedUserName;

                entry = BuildEntry(entry);

                dialog.Target = baseTarget + (entry ?? "(default)");
                dialog.ShowSaveCheckBox = true;
                dialog.ShowUIForSavedCredentials = true;

                dialog.MainInstruction = "Enter login info";

                dialog.Content = "(target = " + dialog.Target + ")";

                var dr = dialog.ShowDialog(owner);

                if (dr != DialogResult.OK)
                    throw new OperationCanceledException();

                dialog.ConfirmCredentials(true);
                var secPass = dialog.Password.ToSecureString(true);

                var result = new PasswordsHelperResult()
                {
                    UserName = dialog.UserName,
                    Password = dialog.Password,
                    SecurePassword = dialog.Password.ToSecureString(false)
                };

                return result;
            }
            finally
            {
                if (dialog.Password != null)
                    dialog.Password.Wipe();
            }
        }

        /// <summary>
        /// Reads the credential store directly with no dialog, with throwIfNotFound false.
        /// </summary>
        public static PasswordsHelperResult GetPasswordWithoutGUI(string entry, string baseTarget)
        {
            return GetPasswordWithoutGUI(entry, baseTarget, false);
        }

        public static PasswordsHelperResult GetPasswordWithoutGUI(string entry, string baseTarget, bool throwIfNotFound = false)
        {
            entry = BuildEntry(entry);

            // Unlike the dialog path there is no "(default)" fallback: a null entry makes the
            // target equal to baseTarget, e.g. "ZalviRo/RENRINO/Login/".
            string target = baseTarget + entry;
            var dialog = new CredentialDialog();
            var cred = CredentialDialog.RetrieveCredential(target);

            // When nothing is stored for the target and throwIfNotFound is set, a
            // KeyNotFoundException names the target. Otherwise the result holds empty strings and
            // an empty SecureString.
            if (cred == null)
            {
                if (throwIfNotFound)
                    throw new KeyNotFoundException("[" + target + "] not found.");

                return new PasswordsHelperResult()
                {
                    UserName = string.Empty,
                    Password = string.Empty,
                    SecurePassword = string.Empty.ToSecureString(false)
                };
            }

            var result = new PasswordsHelperResult()
            {
                UserName = cred.UserName,
                Password = cred.Password,
                SecurePassword = cred.SecurePassword
            };

            return result;
        }
    }

    /// <summary>
    /// Carries the user name, password and secure password from the helpers to the COM result
    /// class.
    /// </summary>
    public class PasswordsHelperResult
    {
        public string UserName { get; set; }

        public string Password { get; set; }

        public SecureString SecurePassword { get; set; }

        /// <summary>
        /// nc must not be null; the three fields are copied as they are.
        /// </summary>
        public static PasswordsHelperResult FromNetworkCredential(NetworkCredential nc)
        {
            return new PasswordsHelperResult()
            {
                UserName = nc.UserName,
                Password = nc.Password,
                SecurePassword = nc.SecurePassword
            };
        }
    }

}
