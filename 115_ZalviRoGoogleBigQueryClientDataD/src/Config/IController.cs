/*
 * Declares the actions a configuration UI takes on its model: one setter per setting, plus
 * SaveConfig. Every method returns object, and the interface is internal to the assembly.
 */
using System.Collections.Generic;
using System.Security;

namespace ZalviRo.Google.BigQuery.Client.Data.Ddi.IDdi.UI.Config
{
    internal interface IController
    {
        #region Model Modifier Methods

        object SetProjectId(string s);
        object SetExtraProjectIds(IList<string> extraProjectIds);
        object SetCertificateFilePath(string s);
        object SetDefaultEmail(string s);
        /// <summary>
        /// The password and client secret are passed as SecureString rather than plain strings.
        /// </summary>
        object SetDefaultPass(SecureString s);
        object SetClientId(string s);
        object SetClientSecret(SecureString s);
        object SetGuiEnabledProcesses(IList<string> guiEnabledProcesses);
        /// <summary>
        /// The model stores the opposite flag, DisableRefreshToken, so a true here corresponds to a
        /// false there.
        /// </summary>
        object SetEnableRefreshToken(bool b);
        object SetAlwaysGetTableDetails(bool b);
        object SetUseDefaultWebBrowserForGuiAuthorization(bool b);
        object SaveConfig();

        object SetUseUserAndPasswordAsProjectIdAndRefreshToken(bool b);
        #endregion

    }
}
