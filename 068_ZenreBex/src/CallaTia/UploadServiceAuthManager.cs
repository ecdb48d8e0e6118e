/*
 * Supplies an AuthorizationManager subclass with allowed and denied group and user strings. They
 * are read from the appSettings keys Groups, Users, DeniedGroups and DeniedUsers, and the four
 * getter overrides return the cached strings unchanged.
 */
using System.Configuration;
using ZalviRo.WCF.Authorization;

namespace CallaTia
{
    public class UploadServiceAuthManager : AuthorizationManager
    {
        static string allowedGroups;
        static string allowedUsers;
        static string deniedGroups;
        static string deniedUsers;

        /// <summary>
        /// Runs once, before the type is first used, so edits to the config file after that are not
        /// seen; a missing key is stored as an empty string rather than null.
        /// </summary>
        static UploadServiceAuthManager()
        {
            allowedGroups = ConfigurationSettings.AppSettings["Groups"] ?? string.Empty;
            allowedUsers = ConfigurationSettings.AppSettings["Users"] ?? string.Empty;
            deniedGroups = ConfigurationSettings.AppSettings["DeniedGroups"] ?? string.Empty;
            deniedUsers = ConfigurationSettings.AppSettings["DeniedUsers"] ?? string.Empty;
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
