/*
 * Declares the COM dispatch interface through which a host drives a data source. The host connects
 * with a configuration name and credentials, runs a query whose first row FirstData fetches, reads
 * field values by index, steps with NextData and finally disconnects. DdiX implements this
 * interface. There the reader and schema are created in firstData, so a query must run before any
 * row or field is read. Strings cross as BSTR and the info values as VARIANT.
 */
namespace DDIXLib {
    using System;
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// ComImport with this GUID gives the interface its COM identity, so the GUID must stay
    /// unchanged for existing callers and for DdiX, which names this interface as its
    /// ComDefaultInterface.
    /// </summary>
    [System.Runtime.InteropServices.ComImportAttribute()]
    [System.Runtime.InteropServices.GuidAttribute("35568BC1-56C7-11D1-A9A8-10005A66EF5A")]
    [System.Runtime.InteropServices.TypeIdentifierAttribute()]
    public interface IDdi {
        
        /// <summary>
        /// Declaration order fixes each member's vtable slot, and DispId fixes its dispatch id (1
        /// to 14 here), so reordering members or renumbering ids breaks callers bound to either.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(1)]
        void Connect(
                        [System.Runtime.InteropServices.InAttribute()]
                        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string ConfigurationName, 
                        [System.Runtime.InteropServices.InAttribute()]
                        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string User, 
                        [System.Runtime.InteropServices.InAttribute()]
                        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Password);
        
        /// <summary>
        /// Runs a query and positions on its first row. In DdiX any earlier result is closed first,
        /// and false means either that no row exists or that the reader could not be created.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(2)]
        bool FirstData([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string SQL);
        
        /// <summary>
        /// Returns one field of the current row as a BSTR. DdiX reads column Index - 1, so indexes
        /// start at 1 and an Index of 3 reads the third column.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(3)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string GetData([System.Runtime.InteropServices.InAttribute()] short Index);
        
        /// <summary>
        /// Advances to the next row and reports whether one exists; it needs a result opened by
        /// FirstData.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(4)]
        bool NextData();
        
        /// <summary>
        /// DdiX counts the rows of the schema table saved by FirstData, one row per field.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(5)]
        short GetFieldCount();
        
        /// <summary>
        /// DdiX only records this flag.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(6)]
        void SetQuietMode([System.Runtime.InteropServices.InAttribute()] bool bQuietMode);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(7)]
        int FirstTable([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Mask);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(8)]
        void AbortIntegration();
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(9)]
        int FirstColumn([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string Name);
        
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(10)]
        int ExecDirect([System.Runtime.InteropServices.InAttribute()] [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)] string SQL);
        
        /// <summary>
        /// Describes one field: the string comes back as a BSTR, and the type, length, decimal
        /// count and null flag come back through out parameters passed by reference.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(11)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.BStr)]
        string Describe([System.Runtime.InteropServices.InAttribute()] short nField, out int Type, out int Len, out short Dec, out int Null);
        
        /// <summary>
        /// UnmanagedType.Struct marshals the result as a VARIANT, so the managed object can hold
        /// any value COM can box.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(12)]
        [return: System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)]
        object GetInfo(
                        [System.Runtime.InteropServices.InAttribute()] short Info, 
                        [System.Runtime.InteropServices.InAttribute()] uint dwReserved);
        
        /// <summary>
        /// The data argument also travels as a VARIANT.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(13)]
        void SetInfo(
                        [System.Runtime.InteropServices.InAttribute()] short Info, 
                        [System.Runtime.InteropServices.InAttribute()]
                        [System.Runtime.InteropServices.MarshalAsAttribute(System.Runtime.InteropServices.UnmanagedType.Struct)] object data);
        
        /// <summary>
        /// In DdiX this disposes the connection and ends any impersonation.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImplAttribute(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
        [System.Runtime.InteropServices.DispIdAttribute(14)]
        void Disconnect();
    }
}
