/*
 * Declares a COM interface with one read-write string property. It is imported rather than
 * implemented here, so the runtime forwards calls to a native object. DdiX casts each element of
 * the Fields array it receives to this interface and reads Name.
 */
namespace DDIXCOLLLib
{
    
    
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("762F14EE-D0DB-11d4-8983-0000B45E9E36")]
    [System.Runtime.InteropServices.ComImportAttribute()]
    public interface IDdiOneFieldDescription
    {
        
        /// <summary>
        /// Getter and setter share dispatch id 1, the usual pairing for a COM property get and put;
        /// the string crosses as a BSTR in both directions.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        string Name
        {
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            get;
            [System.Runtime.InteropServices.DispIdAttribute(1)]
            [param: System.Runtime.InteropServices.InAttribute()]
            [param: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
            [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
            set;
        }
    }
}
