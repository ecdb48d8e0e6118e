/*
 * Managed wrapper that holds a pointer to a native JavaVMBridge and defines two enums of version
 * codes. Disposal runs this class's cleanup and then NativeTIDHolder's through try/finally, so the
 * base step runs even if the first one throws.
 */
using System;

namespace ZalviRo.Java.JNI
{
public partial class JavaVM : NativeTIDHolder
{

    unsafe protected JavaVMBridge* m_nativeJvm = null;
    protected bool m_disposed;


    /// <summary>
    /// Each value puts the major version in the high 16 bits and the minor in the low 16, e.g.
    /// 0x00010008 is 1 and 8.
    /// </summary>
    public enum JDKVersionEnum : int
    {
        JdkVersion1_1 = 0x00010001,
        JdkVersion1_2 = 0x00010002,
        
        /// <summary>
        /// There are no entries for 1.3 or 1.5, so those codes have no named value.
        /// </summary>
        JdkVersion1_4 = 0x00010004,
        JdkVersion1_6 = 0x00010006,
	    JdkVersion1_7 = 0x00010007,
	    JdkVersion1_8 = 0x00010008
    };
    /// <summary>
    /// Uses the same numeric codes as JDKVersionEnum, so converting between the two through int
    /// keeps the value.
    /// </summary>
    public enum JavaVersionEnum : int
    {
        JavaVersion1_1 = 0x00010001,
        JavaVersion1_2 = 0x00010002,        
        JavaVersion1_4 = 0x00010004,
        JavaVersion1_6 = 0x00010006,
	    JavaVersion1_7 = 0x00010007,
	    JavaVersion1_8 = 0x00010008
    };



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
