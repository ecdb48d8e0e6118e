/*
 * Context that can run under an impersonated Windows identity: the constructor starts
 * impersonation after the base context is built, and Dispose releases it after the base context is
 * disposed. Common.GetContext creates these contexts.
 */
using System;
using System.Data.Entity;
using ZalviRo.Core.Security.Principal;

namespace ZalviRo.MS.OData.OrmCache
{
    public class CnDODataEntitiesCodeFirst : CnDODataEntities, IDisposable
    {
        private IImpersonatedUser _impersonatedUser;

        public CnDODataEntitiesCodeFirst(string connectionString, ImpersonateUserParameters impersonateUserParameters = null)
            : base(connectionString)
        {
            // Stays true until the try block completes; if anything in it threw, the finally
            // disposes any impersonation handle already stored.
            bool cleanUpOnException = true;
            try
            {
                if (impersonateUserParameters != null)
                {
                    var impersonateUser = new ImpersonateUser();
                    this._impersonatedUser = impersonateUser.ImpersonateEx(impersonateUserParameters);
                }
                cleanUpOnException = false;
            }
            finally
            {
                if (cleanUpOnException)
                {
                    if (this._impersonatedUser != null)
                    {
                        this._impersonatedUser.Dispose();
                        this._impersonatedUser = null;
                    }
                }
            }
        }
        private bool _disposed = false;

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (!this._disposed)
            {
                this._disposed = false;
                // The field is cleared after disposal so a second Dispose call does not dispose
                // the handle again.
                if (this._impersonatedUser != null)
                {
                    this._impersonatedUser.Dispose();
                    this._impersonatedUser = null;
                }
            }
        }
    }
}
