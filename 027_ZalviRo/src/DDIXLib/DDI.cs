/*
 * Declares COM interop types for a DDI library: an enum of column data type codes and the IDdi
 * interface, whose calls go to a COM object identified by its GUID. The TypeIdentifier attributes
 * let the runtime treat these local declarations as equivalent to the library's own types of the
 * same identity. Results come back as BSTR strings, plain integers or a VARIANT.
 */
#pragma warning disable 1591

namespace DDIXLib 
{
    
    
    /// <summary>
    /// Integer codes from 0 (TYP_UNKNOWN) through 12 (TYP_BLOB). The scope GUID and the
    /// "DDIXLib.DDI_DataTypes" identifier must match the library's enum, or type equivalence with
    /// it is lost.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("FA287801-569F-11D1-A9A8-10005A66EF5A", "DDIXLib.DDI_DataTypes")]
    public enum DDI_DataTypes {
        
        /// <remarks/>
        TYP_UNKNOWN = 0,
        
        /// <remarks/>
        TYP_CHAR = 1,
        
        /// <remarks/>
        TYP_VARCHAR = 2,
        
        /// <remarks/>
        TYP_SMALLINT = 3,
        
        /// <remarks/>
        TYP_INTEGER = 4,
        
        /// <remarks/>
        TYP_FLOAT = 5,
        
        /// <remarks/>
        TYP_PACK = 6,
        
        /// <remarks/>
        TYP_DATE = 7,
        
        /// <remarks/>
        TYP_TIME = 8,
        
        /// <remarks/>
        TYP_TIMESTAMP = 9,
        
        /// <remarks/>
        TYP_LONG = 10,
        
        /// <remarks/>
        TYP_NUMERIC = 11,
        
        /// <remarks/>
        TYP_BLOB = 12,
    }
    
    /// <summary>
    /// The IID in the Guid attribute identifies the interface when the runtime queries the COM
    /// object. Each declared member carries the dispatch ID used for late-bound calls, and those
    /// IDs are not consecutive.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("35568BC1-56C7-11D1-A9A8-10005A66EF5A")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface IDdi {
        
        /// <summary>
        /// The 16-bit index goes in as a short, and the returned BSTR is marshalled to a managed
        /// string.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetData([System.Runtime.InteropServices.InAttribute()] short Index);
        
        /// <summary>
        /// Takes no arguments and reports its outcome only as a bool.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        bool NextData();
        
        /// <summary>
        /// The count comes back as a 16-bit short, the same width as the index GetData and Describe
        /// take.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        short GetFieldCount();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        void AbortIntegration();
        
        /// <summary>
        /// For field nField it returns a string and fills four out values: Type, Len, Dec (a short)
        /// and Null.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string Describe([System.Runtime.InteropServices.InAttribute()] short nField, out int Type, out int Len, out short Dec, out int Null);
        
        /// <summary>
        /// The result is marshalled as a VARIANT, so callers must check or cast the boxed type it
        /// holds.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object GetInfo([System.Runtime.InteropServices.InAttribute()] short Info, [System.Runtime.InteropServices.InAttribute()] uint dwReserved);
    }
}
#pragma warning restore 1591
