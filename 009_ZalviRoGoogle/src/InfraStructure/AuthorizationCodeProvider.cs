using System;
using ZalviRo.Configuration;
using System.Security;
using ZalviRo.Google.BigQuery.InfraStructure;
using System.IO;
using ZalviRo.Core.Strings;
using ZalviRo.Core.Diagnostics;

namespace ZalviRo.Google.InfraStructure
{
    public class AuthorizationCodeProvider: IAuthorizationCodeProvider
    {
        public bool DisableGetAuthorizationImplementation { get; set; }


        /// <summary>
        /// If null, default value is false
        /// </summary>
        public bool DontOpenUrlInDefaultWebBrowser { get; set; }
        /// <summary>
        /// If null, default value is false
        /// </summary>
        private bool openUrlInDefaultWebBrowserEvenIfIAskAuthorizationCodeToUserIsAProvideAuthorizationCodeWithPredefinedCode { get; set; }
        

        /// <summary>
        /// Opens the authorization URL in a browser, unless the code is predefined or
        /// DontOpenUrlInDefaultWebBrowser is set, and returns the
        /// code from the asker.
        /// </summary>
        public virtual SecureString GetAuthorization(Uri url, IAskAuthorizationCodeToUser iAskAuthorizationCodeToUser)
        {
            if (iAskAuthorizationCodeToUser == null)
            {
                throw new Exception("Unable to get an authorization because an IAskAuthorizationCodeToUser has not been provided (null == iAskAuthorizationCodeToUser)");
            }

            if (DisableGetAuthorizationImplementation)
            {
                throw new Exception("A User Authorization was required, but IAuthorizationCodeProvider.GetAuthorization() is disabled (in ["+Path.GetFileName(Process.GetCurrentProcessExecutableFileName())+"])");
            }

            bool isPredefined = iAskAuthorizationCodeToUser is ProvideAuthorizationCodeWithPredefinedCode;

            // A non-interactive process can only proceed with a predefined code.
            if (!Environment.UserInteractive && !isPredefined)
            {
                throw new Exception("Can't start a Web Browser to request authorization because there is no GUI to display it to the user (in [" + Path.GetFileName(Process.GetCurrentProcessExecutableFileName()) + "])");
            }
            // This private flag is never set, so the browser opens only when the code is not
            // predefined and DontOpenUrlInDefaultWebBrowser is not set.
            if (!DontOpenUrlInDefaultWebBrowser && (openUrlInDefaultWebBrowserEvenIfIAskAuthorizationCodeToUserIsAProvideAuthorizationCodeWithPredefinedCode || !(isPredefined)))
            {
                System.Diagnostics.Process.Start(url.ToString());
            }
            return iAskAuthorizationCodeToUser.GetAuthorization();
        }


    }
}
