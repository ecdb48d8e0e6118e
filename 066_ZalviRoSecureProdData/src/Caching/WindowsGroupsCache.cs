/*
 * Caches each user's group names for a short time so that repeated lookups skip the directory
 * query. GetOrQueryUserGroups returns the cached array when Lookup finds an entry. Otherwise it
 * resolves the groups from the identity's group references through
 * WindowsAuthentication.GetUserGroups and stores the result under the user name.
 */
using ZalviRo.Core.Collections.Generic;
using ZalviRo.Secure.UserManagement;
using System.Security.Principal;

namespace ZalviRo.Secure.ProdData.Caching
{
    internal class WindowsGroupsCacheValue : CacheExpiration<string, WindowsGroupsCacheValue>
    {
        public string[] Groups { get; set; }

        public WindowsGroupsCacheValue(System.DateTime expirationTime) : base(expirationTime, 1)
        {
        }
    }

    internal class WindowsGroupsCache : SynchronizedCache<string, WindowsGroupsCacheValue>
    {
        public string[] GetOrQueryUserGroups(string user, WindowsIdentity windowsIdentity, WindowsAuthentication.DirectoryType authWinDirectoryType)
        {
            WindowsGroupsCacheValue groupsCacheValue = Lookup(user);

            if (groupsCacheValue == null)
            {
                IdentityReferenceCollection idc = windowsIdentity.Groups;

                // The entry expires one minute after local DateTime.Now, and the directory type
                // enum is passed on as its int value.
                groupsCacheValue = new WindowsGroupsCacheValue(System.DateTime.Now.AddMinutes(1)) { Groups = WindowsAuthentication.GetUserGroups((int)authWinDirectoryType, user, idc) };
                this[user] = groupsCacheValue;
            }

            return groupsCacheValue.Groups;
        }
    }
}
