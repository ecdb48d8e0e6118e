/*
 * Managed wrapper around a native JNI object reference that holds the JniEnv it belongs to, its
 * JClass and a pointer to the native record. Public methods forward to private pr* routines that
 * promote the reference to a global one or duplicate it into another thread's environment, and the
 * overloads without manageCls pass true. Disposal runs this class's cleanup before
 * NativeTIDHolder's, through try/finally, so the base step runs even after a failure.
 */
using System;
using ZalviRo.MfcInterop;
using ZalviRo.Java;

namespace ZalviRo.Java.JNI
{
public partial class JObject : NativeTIDHolder
{
    /// <summary>
    /// Environment the reference was created in; GetJniEnv returns this field unchanged.
    /// </summary>
    protected JniEnv m_jniEnv = null;
    protected JClass m_cls = null;

    /// <summary>
    /// Native object pointer, null until set elsewhere in the partial class.
    /// </summary>
    unsafe protected NativeRecord5* m_nativeObj = null;
    protected bool m_disposed;

    #region Public interface

        #region Object handling
            /// <summary>
            /// Fills target rather than returning a new wrapper; manageCls reaches prMakeGlobal
            /// unchanged.
            /// </summary>
            public void MakeGlobal(JObject target, bool manageCls){
                prMakeGlobal(target, manageCls);	
            }
            public JObject MakeGlobal(){
                // Calls the MakeGlobal(bool) overload from another part of the partial class with
                // manageCls set to true.
                JObject ret = MakeGlobal(true);
                return ret;
            }
            public void DuplicateForCurrentThread(JObject target, JniEnv threadEnv, bool manageCls){
	            prDuplicateForCurrentThread(target, threadEnv, manageCls);	
            }
            public void DuplicateForCurrentThread(JObject target, JniEnv threadEnv){
                DuplicateForCurrentThread(target, threadEnv, true);
            }
            /// <summary>
            /// Uses the same default of manageCls true as the two-argument overload, but returns a
            /// new wrapper instead of filling one.
            /// </summary>
            public JObject DuplicateForCurrentThread(JniEnv threadEnv){
             
                JObject ret = DuplicateForCurrentThread(threadEnv, true);
                return ret;
            }
            public JniEnv GetJniEnv()
            {
                JniEnv ret = m_jniEnv;
                return ret;
            }
            public JClass GetClass()
            {
                return m_cls;
            }
            /// <summary>
            /// Forwards to the SetBreakAtDtor(bool) overload with true.
            /// </summary>
            public void SetBreakAtDtor() { SetBreakAtDtor(true); }

        #endregion 
    #endregion

    #region IDisposable

        #region Standard Implementation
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
        #endregion
}

}
