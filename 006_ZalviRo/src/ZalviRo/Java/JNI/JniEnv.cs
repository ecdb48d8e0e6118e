using System;
using ZalviRo.MfcInterop;

namespace ZalviRo.Java.JNI
{
public partial class JniEnv : NativeTIDHolder, IDisposable
{
    /// <summary>
    /// OwnsNativeEnv decides whether this wrapper releases the native environment on dispose.
    /// </summary>
    protected JavaVM m_jvm = null; unsafe protected NativeRecord2* m_nativeJniEnv = null;	protected bool OwnsNativeEnv;

    #region Public interface
        public JavaVM GetJvm(){
            return m_jvm;
        }
	#endregion
     #region IDisposable
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {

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
}
}
