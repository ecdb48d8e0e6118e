/*
 * Cache built on SynchronizedCache that maps a permission, user, groups and menu key to its
 * computed access result, matching keys with FlatPermissionUserGroups.EqualityComparer.
 */
using System.Collections.Generic;
using ZalviRo.Core.Collections.Generic;

namespace ZalviRo.Secure.ProdData.Permissions.InfraStructure.Caching
{
    internal class FlatPermissionAccessCache : SynchronizedCache<FlatPermissionUserGroups, FlatPermissionAccessData>
    {

        public FlatPermissionAccessCache()
            : base(new FlatPermissionUserGroups.EqualityComparer())
        {

        }
    }
}
