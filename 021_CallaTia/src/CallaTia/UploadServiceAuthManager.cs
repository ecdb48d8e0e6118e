/*
 * Supplies the allow and deny lists for the base AuthorizationManager from the app settings
 * Groups, Users, DeniedGroups and DeniedUsers. The static constructor reads them once per process
 * and turns a missing key into an empty string. The four overrides return those cached strings
 * unchanged, without parsing them.
 */
using System;
using System.Security.Principal;
using ZalviRo.WCF;
using ZalviRo.WCF.Authorization;
using System.Security.Cryptography.X509Certificates;
using System.ServiceModel.Security;
using System.Configuration;

namespace CallaTia
{
    public class UploadServiceAuthManager : AuthorizationManager
    {
        private static string allowedGroups, allowedUsers;
        private static string deniedGroups, deniedUsers;

        /// <summary>
        /// Runs once per process, before first use; edits to these settings take effect only after
        /// the process restarts.
        /// </summary>
        static UploadServiceAuthManager()
        {
            allowedGroups = ConfigurationSettings.AppSettings["Groups"] ?? String.Empty;
            allowedUsers = ConfigurationSettings.AppSettings["Users"] ?? String.Empty;

            deniedGroups = ConfigurationSettings.AppSettings["DeniedGroups"] ?? String.Empty;
            deniedUsers = ConfigurationSettings.AppSettings["DeniedUsers"] ?? String.Empty;
        }

        protected override string GetDeniedGroups()
        {
            return deniedGroups;
        }

        protected override string GetDeniedUsers()
        {
            return deniedUsers;
        }

        protected override string GetAllowedGroups()
        {
            return allowedGroups;
        }

        protected override string GetAllowedUsers()
        {
            return allowedUsers;
        }
    }
}
