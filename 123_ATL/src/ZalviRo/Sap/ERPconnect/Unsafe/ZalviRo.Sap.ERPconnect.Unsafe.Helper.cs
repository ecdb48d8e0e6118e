/*
 * Gives Helper the dispose pattern: Dispose() calls Dispose(true), which runs ReleaseManaged, then
 * suppresses finalization. Calling Dispose(false) directly skips ReleaseManaged.
 */
using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;
using System.Security;

namespace ZalviRo.Sap.ERPconnect.Unsafe
{
    public partial class Helper : IDisposable
    {
        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            if (disposing)
            {
                this.ReleaseManaged();
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
