/*
 * Base for the JNI wrappers that records the Win32 id of the thread that constructed the object
 * and returns it from GetTID. Public Dispose runs prDispose through Dispose(true), while the false
 * path runs prFinalize. Subclasses override Dispose(bool) and chain back to this one.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Java.JNI
{
public partial class NativeTIDHolder : IDisposable
{
    private bool m_disposed;
    private uint m_TID;

    #region Public interface

        public uint GetTID(){
            return m_TID;
        }

    #endregion

    #region Constructor

        public NativeTIDHolder(){
            m_disposed = false;
            // Taken in the constructor, so it identifies the creating thread even if the object is
            // used on another thread later.
            m_TID = GetCurrentThreadId();
        }
    #endregion

        /// <summary>
        /// A P/Invoke into kernel32, so it works only on Windows; the value is the OS thread id,
        /// not the managed thread id.
        /// </summary>
        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

    #region IDisposable

    #region Standard Implementation

        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected virtual void Dispose(bool disposing)
        {

            if (disposing)
            {
                //free all managed stuff
                prDispose();
            }
            else
            {
                prFinalize();
            }
        }

        public void Dispose()
        {
            // Ordinary code:
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    #endregion

}
}
