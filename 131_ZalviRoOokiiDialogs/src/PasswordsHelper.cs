using ZalviRo.Ookii.Dialogs.Interop;
using ZalviRo.Core.Strings;
using Ookii.Dialogs;
using System.Windows.Forms;
using System.Security;
using System.Collections.Generic;
using System.Net;
using System;

namespace ZalviRo.Ookii.Dialogs
{
    public class PasswordsHelper
    {
        public static PasswordsHelperResult GetPassword(string entry, IntPtr owner, string baseTarget = "ZalviRo/RENRINO/Login/")
        {
            IWin32Window win = NativeWindow.FromHandle(owner);

            return GetPassword(entry, baseTarget, win);
        }

        public static PasswordsHelperResult GetPassword(string entry, string forcedUserName, IntPtr owner, string baseTarget = "ZalviRo/RENRINO/Login/")
        {
            IWin32Window win = NativeWindow.FromHandle(owner);

            return GetPassword(entry, baseTarget, forcedUserName, win);
        }

        /// <summary>
        /// Removes only one leading '/', so "/x" becomes "x" but "//x" becomes "/x". A null entry
        /// stays null, and callers treat null as "(default)".
        /// </summary>
        private static string BuildEntry(string entry)
        {
            // we don't want to pollute the CM root with top-level entries (they'd be not clickable in the tree)
            // and don't want to impose a penalty if the caller specifies an entry that doesn't start with '/'.
            if (entry != null &&
                entry.StartsWith("/")
                )
            {
                entry = entry.SmartSubString(1); // remove the front '/'
            }

            return entry;
        }

        /// <summary>
        /// allows the passwords to be stored within a naming schema under the following root targets,
        /// easily editable using the Windows Cred Manager Snap-In (see Sample implementation)
        /// </summary>
        /// <param name="entry">
        /// - written as "ZalviRo/RENRINO/Login/" + entry;
        /// </param>
        /// <param name="baseTarget">
        /// - "ZalviRo/"    + entry
        /// - "ZalviRo/RENRINO/"    + entry
        /// - "ZalviRo/RENRINO/Login/"  + entry (default)
        /// </param>
        /// <param name="owner"></param>
        /// <returns></returns>
        public static PasswordsHelperResult GetPassword(
            string entry,
            string baseTarget = "ZalviRo/RENRINO/Login/",
            IWin32Window owner = null)
        {
            return GetPassword(entry, baseTarget, null, owner);
        }

        /// <summary>
        /// The config path. Title is applied only when the object also implements
        /// IZalviRoCredentialDialogConfig2.
        /// </summary>
        public static PasswordsHelperResult GetPassword(IZalviRoCredentialDialogConfig config)
        {
            IZalviRoCredentialDialogConfig2 c2 = config as IZalviRoCredentialDialogConfig2;

            CredentialDialog cd = new CredentialDialog();

            try
            {
                if (c2 != null)
                {
                    cd.WindowTitle = c2.Title;
                }

                // A null ForcedUserName leaves the dialog's own setting untouched instead of
                // setting it to null.
                if (config.ForcedUserName != null)
                    cd.ForcedUserName = config.ForcedUserName;

                cd.AllowLatestSystemDialog = config.AllowLatestSystemDialog;
                string s = BuildEntry(config.Entry);

                // a missing entry is mapped to "(default)", the root/base target.
                cd.Target = config.BaseTarget + (s ?? "(default)");

                cd.ShowSaveCheckBox = config.ShowSaveCheckBox;
                cd.ShowUIForSavedCredentials = config.ShowUIForSavedCredentials;
                cd.MainInstruction = config.MainInstruction;

                cd.Content = "(target = " + cd.Target + ")";

                IWin32Window owner = null;

                // Type checks run in this order, so an object that is an IWin32Window is used
                // directly even if it could also be read as a handle.
                if (config.Owner is IWin32Window)
                    owner = (IWin32Window)config.Owner;
                else if (config.Owner is string)
                    owner = NativeWindow.FromHandle(new IntPtr(long.Parse(config.Owner.ToString())));
                else if (config.Owner is IntPtr)
                    owner = NativeWindow.FromHandle((IntPtr)config.Owner);

                // Any result other than OK, including Cancel and closing the dialog, is reported
                // as OperationCanceledException so that callers can tell a cancel apart from other
                // failures.
                bool result = cd.ShowDialog(owner) == DialogResult.OK;
                if (!result)
                    throw new OperationCanceledException();

                // Confirms the entered credentials so the dialog can store them when the user
                // ticked the save check box. This runs only after an OK result.
                cd.ConfirmCredentials(true);

                SecureString securePassword = cd.Password.ToSecureString(true);

                PasswordsHelperResult ret = new PasswordsHelperResult
                {
                    UserName = cd.UserName,
                    Password = cd.Password,
                    SecurePassword = cd.Password.ToSecureString(false),
                };


                return ret;
            }
            finally
            {
                // we don't want unencrypted password lying around into the heap #.#.#.
                if (cd.Password != null)
                    cd.Password.Wipe();
            }
        }

        public static PasswordsHelperResult GetPassword(
            string entry,
            string baseTarget,
            string forcedUserName,
            IWin32Window owner = null)
        {
            CredentialDialog cd = new CredentialDialog();

            try
            {
                if (forcedUserName != null)
                    cd.ForcedUserName = forcedUserName;

                entry = BuildEntry(entry);
                // The same target scheme as the config path: a null entry maps to baseTarget +
                // "(default)".
                cd.Target = baseTarget + (entry ?? "(default)");
                cd.ShowSaveCheckBox = true;
                cd.ShowUIForSavedCredentials = true; // four a particular Target, if no NIC (UserName) is available, is the check box disabled and the dialog start immediately the NIC selector.s
                cd.MainInstruction = "Enter login info";

                // in Entry, "(default") is used for the exception of the root/base target (useful only for
                // Get and Store cred manager API Win Cred methods.
                cd.Content = "(target = " + cd.Target + ")";

                bool result = cd.ShowDialog(owner) == DialogResult.OK;
                if (!result)
                    throw new OperationCanceledException();

                cd.ConfirmCredentials(true);

                SecureString securePassword = cd.Password.ToSecureString(true);

                PasswordsHelperResult ret = new PasswordsHelperResult
                {
                    UserName = cd.UserName,
                    Password = cd.Password,
                    SecurePassword = cd.Password.ToSecureString(false),
                };


                return ret;
            }
            finally
            {
                // we don't want unencrypted password lying around into the heap #.#.#.
                if (cd.Password != null)
                    cd.Password.Wipe();
            }
        }

        public static PasswordsHelperResult GetPasswordWithoutGUI(
            string entry,
            string baseTarget)
        {
            return GetPasswordWithoutGUI(entry, baseTarget, false);
        }

        /// <summary>
        /// Reads a stored credential for the target without showing any UI. Unlike the prompt
        /// paths, a null entry is not mapped to "(default)" here; it adds nothing, so the target is
        /// just baseTarget.
        /// </summary>
        public static PasswordsHelperResult GetPasswordWithoutGUI(
            string entry,
            string baseTarget,
            bool throwIfNotFound = false)
        {
            entry = BuildEntry(entry);
            string target = baseTarget + entry;

            var cd = new CredentialDialog();

            NetworkCredential nc = CredentialDialog.RetrieveCredential(target);

            // Not found gives either a KeyNotFoundException naming the target, or an all-empty
            // result when throwIfNotFound is false. In that case callers must check for an empty
            // UserName, because no cancel flag exists.
            if (nc == null)
            {
                if (throwIfNotFound)
                    throw new KeyNotFoundException("[" + target + "] not found.");

                return new PasswordsHelperResult
                {
                    UserName = String.Empty,
                    Password = String.Empty,
                    SecurePassword = String.Empty.ToSecureString(false),
                };
            }

            return new PasswordsHelperResult
            {
                UserName = nc.UserName,
                Password = nc.Password,
                SecurePassword = nc.SecurePassword,
            };
        }
    }
}
