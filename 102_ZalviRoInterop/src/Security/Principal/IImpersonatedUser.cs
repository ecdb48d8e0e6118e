using System;
using System.Runtime.InteropServices;

using ZalviRo.Core;

namespace ZalviRo.Interop.Security.Principal
{
    /// <summary>
    /// Interop-exposure interface for ImpersonatedUser
    /// </summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [Guid("042751CA-08B2-4935-B8C3-05BE645AED7A")]
    public interface IImpersonatedUser : IDisposable
    {
        /// <summary>
        /// Indicates that the user is impersonated and can be reverted to self
        /// </summary>
        Boolean IsImpersonated { get; }

        /// <summary>
        /// Reverts the impersonated user back to self
        /// </summary>
        void RevertToSelf();
    }
}
