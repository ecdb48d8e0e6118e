/*
 * Cached access result holding the computed FlatAccess and the rule recorded as having denied
 * access; HasExpired always returns false.
 */
using ZalviRo.Core.Collections.Generic;

namespace ZalviRo.Secure.ProdData.Permissions.InfraStructure.Caching
{
    internal class FlatPermissionAccessData : ICacheExpiration
    {
        #region ICacheExpiration Members
        public FlatAccess FlatAccess { get; set; }
        public IFlatPermissionInfo RuleWhichHasDeniedAccess { get; set; }

        public bool HasExpired()
        {
            return false;
        }

        #endregion
    }
}
