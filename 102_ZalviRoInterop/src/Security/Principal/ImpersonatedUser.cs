using System;

using ZalviRo.Core;

namespace ZalviRo.Interop.Security.Principal
{
    /// <summary>
    /// Implementation of Core IImpersonatedUser to expose to Interop
    /// </summary>
    internal class ImpersonatedUser : IImpersonatedUser, IDisposable
    {
        // actual Core object
        private ZalviRo.Core.Security.Principal.IImpersonatedUser _impersonatedUser;

        // Dispose flag
        private Boolean _disposed;

        /// <summary>
        /// Initializes a new ImpersonatedUser
        /// </summary>
        /// <param name="impersonatedUser">The Core IImpersonatedUser object we wrap</param>
        internal ImpersonatedUser(ZalviRo.Core.Security.Principal.IImpersonatedUser impersonatedUser)
        {
            // The wrapped object may be null; RevertToSelf checks for that, but IsImpersonated
            // does not.
            _impersonatedUser = impersonatedUser; 
        }

        /// <summary>
        /// Checks if the user is impersonated
        /// </summary>
        /// <returns>True if the user is impersonated, else False</returns>
        public Boolean IsImpersonated
        {
            get { return _impersonatedUser.IsImpersonated; }
        }

        /// <summary>
        /// Reverts the impersonation, if possible
        /// </summary>
        public void RevertToSelf()
        {
            // The null check lets RevertToSelf and Dispose run on a wrapper that holds no Core
            // object.
            if (_impersonatedUser != null)
            {
                _impersonatedUser.RevertToSelf();
            }
        }

        /// <summary>
        /// Disposes of the IImpersonatedUser object
        /// </summary>
        public void Dispose()
        {
            if (!_disposed)
            {
                // The flag is set before reverting, so a second Dispose does nothing even if the
                // first revert threw.
                _disposed = true;

                // Any exception from reverting is swallowed so Dispose never throws.
                try
                {
                    RevertToSelf();
                }
                catch (Exception)
                {

                }
            }
        }
    }
}
