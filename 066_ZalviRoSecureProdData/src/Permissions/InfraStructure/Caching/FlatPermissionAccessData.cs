using ZalviRo.Core.Collections.Generic;

namespace ZalviRo.Secure.ProdData.Permissions.InfraStructure.Caching
{
    /// <summary>
    /// An element which can be place in the SynchronizedCache.
    /// </summary>
    internal class FlatPermissionAccessData : ICacheExpiration
    {
        /// <summary>
        /// If the rule provides access, this member is set to allowed.
        /// If the rule has a denied action, it is set to denied.
        /// If no involved rule for a given flat permission could be found,
        /// the access is undefined and set to 0.
        /// </summary>
        public FlatAccess FlatAccess
        {
            // Zero means no rule applied, which is distinct from Denied.
            get;
            set;
        }

        /// <summary>
        /// If the permission has access denied, this value is set to the 
        /// rule which has been involved in the denied condition. If the rule
        /// and the flatpermission data is available, we can alseo inspect the
        /// involved user..
        /// The access could also be denied because no user query rule could be
        /// found for a specific user in which case this member is also null.
        /// </summary>
        public IFlatPermissionInfo RuleWhichHasDeniedAccess
        {
            get;
            set;
        }

        public bool HasExpired()
        {
            // Always reports unexpired, so expiry checks never evict an entry.
            return false;
        }
    }

}
