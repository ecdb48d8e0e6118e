/*
 * Field-only holder for a user's account settings, groups, data source logins, properties and
 * rights. The empty constructor sets nothing, so every list and string is null until assigned.
 */
using System.Collections.Generic;

namespace DVWEB
{
    public class SecureUserInfos
    {
        public string UserCompany;
        public string UserName;
        public string UserLastName;
        public string UserPassword;
        public bool UserActive;
        public bool UserCAL;
        public bool UserWebBuilder;
        public List<string> UserGroups;
        public List<SecureDSLogin> UserLogins;
        public List<SecureProperty> UserProperties;
        public List<SecureRight> UserRights;

        public SecureUserInfos()
        {

        }
    }
}
