using System;
namespace ZalviRo.Java.JNI
{
/// <summary>
/// Very straight forward namely handled class, but methods are usually inefficiently often searched 
/// and then forgotten, so wrap them up in an instance of a class that holds the info once it is found. 
/// </summary>
public partial class JMethodID : NativeTIDHolder
{
    /// <summary>
    /// Declaring class of the method; the id is only valid while that class stays loaded.
    /// </summary>
    protected JClass m_class = null;
    /// <summary>
    /// Native method id, cached so lookups by name happen only once.
    /// </summary>
    unsafe protected NativeRecord7* m_nativeMid;
    protected bool m_disposed;

    #region IDisposable

        #region Standard Implementation
    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
    protected override void Dispose(bool disposing)
    {

        // Releasing here before base cleanup keeps thread information available for the release.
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
