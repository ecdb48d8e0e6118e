/*
 * Gets the password that decrypts a token data file by showing a credential dialog owned by a
 * given form. It returns null when the user cancels.
 */
using ZalviRo.OAuth2.Client.Common.TokenDataLoadHelpers;
using ZalviRo.Ookii.Dialogs;
using System.Windows.Forms;

namespace ZalviRo.OAuth2.Client.WinForms.TokenDataLoadHelpers
{
    public class TokenDataPasswordProvider : TokenDataPasswordProviderBase
    {
        private Form _owner = null;

        public TokenDataPasswordProvider(Form owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// A null baseTarget falls back to the base class's BaseTarget. The user name is fixed, so
        /// only the password is asked for.
        /// </summary>
        public override string GetPassword(string entry = "token.dat", string baseTarget = null)
        {
            if (baseTarget == null)
                baseTarget = base.BaseTarget;

            var passwordDialogConfig = new ZalviRoCredentialDialogConfig()
            {
                ForcedUserName = "<unused>",
                Entry = entry,
                BaseTarget = baseTarget,
                Owner = _owner,
                MainInstruction = "Enter password to decrypt the token data file"
            };

            var passwordDialog = new ZalviRoCredentialDialog();

            var credentialDialogResult = passwordDialog.GetCredential(passwordDialogConfig);

            // Null signals cancellation to the caller, which is different from an empty password.
            return credentialDialogResult.CanceledByUser
                ? null
                : credentialDialogResult.Password;
        }
    }
}
