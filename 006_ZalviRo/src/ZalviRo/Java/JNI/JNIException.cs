/*
 * Exception for JNI wrapper errors that carries a JNIExceptionEnum kind through the generic
 * ZalviRoException base. Constructors without a kind argument use Generic, and one constructor
 * takes its message from a native CException pointer. A static helper throws the
 * UnexpectedInternalNullEncountered kind.
 */
using System;

using ZalviRo.Java;
using ZalviRo.Java.JNI;

namespace ZalviRo.Java.JNI
{
public class JNIException : ZalviRo.ggotools.ZalviRoException<JNIExceptionEnum>, IDisposable
{

    /// <summary>
    /// Dereferences e to read its message, so e must point to a valid native exception; no inner
    /// exception is recorded.
    /// </summary>
    public unsafe JNIException(CException* e) : base(e->prRetMsg(), null, JNIExceptionEnum.Generic) {	
    }

    public JNIException(string msg, Exception innerException): base (msg, innerException, JNIExceptionEnum.Generic){
    }

    public JNIException(string msg, Exception innerException, JNIExceptionEnum type)
        : base(msg, innerException, type)
    {
    }

    public JNIException(string msg)
        : base(msg, null, JNIExceptionEnum.Generic)
    {
    }

    public JNIException(string msg, JNIExceptionEnum type)
        : base(msg, null, type)
    {
    }

    #region Public interface
    
    /// <summary>
    /// Never returns normally, e.g. "m_cls" throws with message "m_cls was NULL." and kind
    /// UnexpectedInternalNullEncountered.
    /// </summary>
    public static void ThrowUnexpectedInternalNullEncountered(string whatWasNull){
        throw new JNIException(whatWasNull + " was NULL.", JNIExceptionEnum.UnexpectedInternalNullEncountered);
    }

    #endregion
    #region IDisposable
    private void prDispose()
    {
    }
    #region Standard Implementation
        
    /// <summary>
    /// MarshalAs U1 marshals the flag as a one-byte boolean.
    /// </summary>
    protected virtual void Dispose([System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] bool disposing)
    {
        if (disposing){
            //free all managed stuff
            prDispose();
        }
        else {
        }
    }

    /// <summary>
    /// sealed override requires the base to declare an overridable Dispose(); subclasses cannot
    /// replace it and must override Dispose(bool) instead.
    /// </summary>
    public sealed override void Dispose()
    {
        // Ordinary code:
            Dispose(true);
        GC.SuppressFinalize(this);
    }
    #endregion
    #endregion
}

}
