/*
 * Declares the COM interface that DdiX exposes as its default COM interface; since DdiX is neither
 * partial nor abstract and defines none of these members itself, it inherits their bodies. The
 * interface is imported, so its GUID, member order and dispatch ids must match the native
 * definition. Reordering members shifts the vtable slots, and changing a dispatch id breaks
 * late-bound callers. Every string parameter and string return is marshalled as a BSTR, and every
 * numeric parameter keeps the exact width declared here.
 */
namespace DDIXLib
{
    
    
    /// <summary>
    /// TypeIdentifier makes this declaration type-equivalent to any other with the same GUID, and
    /// ComImport means no managed body exists; with no InterfaceType attribute the interface
    /// defaults to dual, so both vtable and IDispatch calls reach the same members.
    /// </summary>
    [
    System.Runtime.InteropServices.TypeIdentifierAttribute(),
    System.Runtime.InteropServices.GuidAttribute("35568BC1-56C7-11D1-A9A8-10005A66EF5A"),
    System.Runtime.InteropServices.ComImportAttribute()
    ]
    public interface IDdi
    {
        
        /// <summary>
        /// All three arguments are in-only BSTRs. No member here preserves signatures, so a failing
        /// HRESULT from the native side surfaces as a managed exception instead of a return value.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void Connect([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string ConfigurationName, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string User, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Password);
        
        /// <summary>
        /// The bool result is the method's retval; in a COM interface bool marshals by default as a
        /// 16-bit VARIANT_BOOL, not a 4-byte BOOL.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        bool FirstData([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string SQL);
        
        /// <summary>
        /// Index is a 16-bit short, the same width as the count returned by GetFieldCount, so
        /// values above 32767 cannot be passed.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        string GetData([System.Runtime.InteropServices.InAttribute()] short Index);
        
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        bool NextData();
        
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        short GetFieldCount();
        
        /// <summary>
        /// The flag is passed by value as a VARIANT_BOOL.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void SetQuietMode([System.Runtime.InteropServices.InAttribute()] bool bQuietMode);
        
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int FirstTable([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Mask);
        
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void AbortIntegration();
        
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int FirstColumn([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name);

        /// <summary>
        /// The int result is the retval of the underlying COM call; the SQL text crosses unchanged
        /// as a BSTR.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        int ExecDirect([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)] string SQL);

        /// <summary>
        /// Returns a BSTR and fills four out parameters for the field chosen by the 16-bit nField;
        /// callers must supply variables for all four even when they need only the returned string.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.BStr)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        string Describe([System.Runtime.InteropServices.InAttribute()] short nField, out int Type, out int Len, out short Dec, out int Null);
        
        /// <summary>
        /// The result is marshalled as a VARIANT (UnmanagedType.Struct), so the native side may
        /// return any variant type and callers must test the runtime type before casting.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        object GetInfo([System.Runtime.InteropServices.InAttribute()] short Info, [System.Runtime.InteropServices.InAttribute()] uint dwReserved);
        
        /// <summary>
        /// data also travels as a VARIANT; the managed type of the object decides which variant
        /// type the native side receives.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void SetInfo([System.Runtime.InteropServices.InAttribute()] short Info, [System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.Struct)] object data);
        
        /// <summary>
        /// Declared last, so it holds the final vtable slot; members added to match the native
        /// definition must keep every existing slot in place.
        /// </summary>
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall, MethodCodeType=System.Runtime.CompilerServices.MethodCodeType.Runtime)]
        void Disconnect();
    }
}
