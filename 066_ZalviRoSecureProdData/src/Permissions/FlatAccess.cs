using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Secure.ProdData.Permissions {
    /// <summary>
    /// Define three possibilities: zero access (aka no permission), allowed, or denied.
    /// </summary>
    [Guid("E9127E1D-45DB-407E-8AE9-7A5EE23F4ED3")]
    [ComVisible(true)]
    public enum FlatAccess : uint {

        /// <summary>
        /// The flat access is zero and this value cannot be combined with Allowed or Denied.
        /// </summary>
        Zero = 0,

        /// <summary>
        /// The flat access has Allowed access.
        /// </summary>
        Allowed = 1,

        /// <summary>
        /// The flat access has Denied access.
        /// </summary>
        Denied = 2
    }

}
