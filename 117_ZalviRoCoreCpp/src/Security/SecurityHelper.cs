/*
 * Exposes a thread impersonation check and an access grant, both forwarded straight to native
 * Module1 calls. Instances hold no resources beyond a disposed flag, which the dispose pattern
 * sets.
 */
namespace ZalviRo.Core.Cpp.Security
{
    using System;
    using System.Runtime.ExceptionServices;

    public class SecurityHelper : IDisposable
    {
        private bool _disposed;

        public SecurityHelper()
        {
            this._disposed = false;
        }

        public static bool IsCurrentThreadImpersonated()
        {
            _SECURITY_IMPERSONATION_LEVEL level;
            // The result is true only when the current thread's level is SecurityImpersonation or
            // SecurityDelegation, and any other level such as SecurityIdentification yields false.
            return ((level = Module1.impl_IsCurrentThreadImpersonated(Module1.GetCurrentThread())) == _SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation) ? true : (level == _SECURITY_IMPERSONATION_LEVEL.SecurityDelegation);
        }

        /// <summary>
        /// Grants <paramref name="sid"/> access on the given process and thread (Windows only).
        /// </summary>
        public static void GrantAccessOnProcessAndThreadToSID(string sid, int processId, int threadId)
        {
            // The arguments are passed on unchanged, with no validation here.
            Module1.impl_GrantAccessOnProcessAndThreadToSID(sid, processId, threadId);
        }

        [HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.ReleaseManaged();
            }
            else
            {
                this.ReleaseUnmanaged();
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void ReleaseManaged()
        {
            this.DoDispose(true);
        }

        private void ReleaseUnmanaged()
        {
            this.DoDispose(false);
        }

        /// <summary>
        /// Either argument ends with _disposed set to true, so only the first call changes state
        /// and later calls return at once.
        /// </summary>
        protected virtual void DoDispose(bool bDisposing)
        {
            if (!this._disposed)
            {
                if (bDisposing)
                {
                    this._disposed = true;
                }
                this._disposed = true;
            }
        }
    }
}
