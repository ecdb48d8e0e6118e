/*
 * Context subclass that can run under an impersonated Windows user. The constructor opens the
 * context and, when parameters are given, impersonates before returning. Dispose disposes the base
 * context first and then releases the impersonated user. Common.GetContext is the caller that
 * creates it.
 */
using System;

using ZalviRo.Core.Security.Principal;

namespace ZalviRo.MS.OData.OrmCache
{
    public class CnDODataEntitiesCodeFirst : CnDODataEntities, IDisposable
    {
        /// <summary>
        /// Null when no impersonation was requested; it is owned by this context and released in
        /// Dispose.
        /// </summary>
        private IImpersonatedUser _impersonatedUser = null;

        public CnDODataEntitiesCodeFirst(string connectionString, ImpersonateUserParameters impersonateUserParameters = null)
            : base(connectionString)
        {
            try
            {
                // Without parameters the context runs as the current identity.
                if (impersonateUserParameters != null)
                {
                    var impersonateUser = new ImpersonateUser();
                    _impersonatedUser = impersonateUser.ImpersonateEx(impersonateUserParameters);
                }

            }
            catch (Exception ex)
            {
                // Releases any impersonated user already obtained before the exception is
                // rethrown, so a failed constructor leaves none behind.
                if (_impersonatedUser != null)
                {
                    _impersonatedUser.Dispose();
                    _impersonatedUser = null;
                }

                throw;
            }
        }

        private bool _disposed = false;

        /// <summary>
        /// The field is set to null after release, so repeated Dispose calls do not dispose the
        /// impersonated user twice.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if(! _disposed)
            {
                _disposed = false;
                if (_impersonatedUser != null)
                {
                    _impersonatedUser.Dispose();
                    _impersonatedUser = null;
                }
            }
        }

    }
}
