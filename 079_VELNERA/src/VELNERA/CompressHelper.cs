/*
 * Implements the standard dispose pattern for a helper whose release step is empty, so disposing
 * it does nothing beyond suppressing finalization.
 */
using System;
using System.Runtime.InteropServices;

namespace VELNERA
{
    public class CompressHelper : IDisposable
    {
        public CompressHelper() { }

        private void ReleaseResources()
        {
        }

        protected virtual void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
        {
            // Only the public Dispose, which passes true, reaches the release step; a false
            // argument does nothing.
            if (disposing)
            {
                this.ReleaseResources();
                return;
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
