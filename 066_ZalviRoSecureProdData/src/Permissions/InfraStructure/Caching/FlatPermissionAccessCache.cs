using ZalviRo.Core.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ZalviRo.Secure.ProdData.Permissions.InfraStructure.Caching
{
    /// <summary>
    /// A thread safe cache for Flat Permission access data.
    /// </summary>
    internal class FlatPermissionAccessCache : SynchronizedCache<FlatPermissionUserGroups, FlatPermissionAccessData>
    {
        /// <summary>
        /// Keys compare through FlatPermissionUserGroups.EqualityComparer. The same permission,
        /// user and group set therefore reach the same entry.
        /// </summary>
        public FlatPermissionAccessCache() : base(new FlatPermissionUserGroups.EqualityComparer())
        {

        }

    }

}
