/*
 * A JObject subclass with an empty constructor whose disposal runs its own cleanup before handing
 * off to JObject. Both disposal paths use try/finally, so the base cleanup still runs when the
 * derived step throws.
 */
using System;

namespace ZalviRo.Java.JNI
{
public partial class JClass : JObject
{
    public JClass()
    {
    }

    #region Standard Implementation
    /// <summary>
    /// Lowercase dispose is a separate method from Dispose and only forwards the flag to JObject's
    /// dispose.
    /// </summary>
    protected void dispose(bool disposing)
    {
        base.dispose(disposing);
    }
    #endregion
            #region IDisposable
                #region Standard Implementation
                    /// <summary>
                    /// On .NET Framework this attribute lets the method's exception handling run
                    /// for corrupted-state exceptions such as access violations raised in native
                    /// code.
                    /// </summary>
                    [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
                    protected override void Dispose(bool disposing)
                    {

                        // true comes from an explicit Dispose call; false means finalization,
                        // where only unmanaged resources are released through prFinalize.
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
                            finally { base.Dispose(false); }
                        }
                    }
                #endregion
            #endregion
}

}
