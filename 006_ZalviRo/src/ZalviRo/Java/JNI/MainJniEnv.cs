using System;

namespace ZalviRo.Java.JNI
{
public partial class MainJniEnv : JniEnv
{
    /// <summary>
    /// Hides the base class field of the same name, if one exists.
    /// </summary>
    protected bool m_disposed;

    #region IDisposable
        #region Standard Implementation
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {

            // Derived cleanup runs before JniEnv's, so the environment is still intact while it is
            // released.
            if (disposing)
            {
                //free all managed stuff
                try { prDispose(); }
                finally { base.Dispose(true); } //call prDispose before cleanup in base

            }
            else
            {
                //free all unmanaged stuff
                try { prFinalize(); }
                finally { base.Dispose(false); } //call prFinalize before cleanup in base
            }

        }
        #endregion
    #endregion
}
}
