using System;
using ZalviRo.MfcInterop;

namespace ZalviRo.Java.JNI
{
/// <summary>
/// Wrapper of jstring. We are required to release in the same thread. There is also introduced a utility to convert the 
/// one to the other and back from unicode/mbcs.
/// </summary>
public partial class JString :JObject
{
    #region Standard Implementation
    /// <summary>
    /// Forwards to the base lower-case dispose; not part of the IDisposable path.
    /// </summary>
    protected void dispose(bool disposing)
    {
        base.dispose(disposing);
    }
    #endregion
        #region IDisposable
            #region Standard Implementation
                [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
                protected override void Dispose(bool disposing)
                {

                    // The string must be released on the thread that created it, so dispose on the
                    // owning thread.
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
