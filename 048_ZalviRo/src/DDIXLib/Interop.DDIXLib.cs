/*
 * COM interface for a database-style session: connect with a configuration name, user and
 * password, run SQL, walk rows and fields, describe fields, get or set info values, and
 * disconnect. Every member is a dispatch call into the COM object, and all string arguments and
 * results are marshaled as BSTRs.
 */
namespace DDIXLib
{
    using System;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;

    /// <summary>
    /// TypeIdentifier together with the GUID lets the runtime treat this interface as equivalent to
    /// any other definition that carries the same GUID.
    /// </summary>
    [TypeIdentifier, Guid("35568BC1-56C7-11D1-A9A8-10005A66EF5A"), ComImport]
    public interface IDdi
    {
        [MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
        void Connect([In, MarshalAs(UnmanagedType.BStr)] string ConfigurationName, [In, MarshalAs(UnmanagedType.BStr)] string User, [In, MarshalAs(UnmanagedType.BStr)] string Password);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(2)]
        bool FirstData([In, MarshalAs(UnmanagedType.BStr)] string SQL);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(3)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetData([In] short Index);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(4)]
        bool NextData();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(5)]
        short GetFieldCount();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(6)]
        void SetQuietMode([In] bool bQuietMode);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(7)]
        int FirstTable([In, MarshalAs(UnmanagedType.BStr)] string Mask);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(8)]
        void AbortIntegration();
        [MethodImpl(MethodImplOptions.InternalCall), DispId(9)]
        int FirstColumn([In, MarshalAs(UnmanagedType.BStr)] string Name);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(10)]
        int ExecDirect([In, MarshalAs(UnmanagedType.BStr)] string SQL);
        /// <summary>
        /// The field name comes back as the return value, while type, length, decimals and the Null
        /// value arrive through the four out parameters.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(11)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string Describe([In] short nField, [Out] out int Type, [Out] out int Len, [Out] out short Dec, [Out] out int Null);
        /// <summary>
        /// The result is unmarshaled from a VARIANT, so the object's runtime type depends on what
        /// the COM side returns; SetInfo passes its data the same way.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall), DispId(12)]
        [return: MarshalAs(UnmanagedType.Struct)]
        object GetInfo([In] short Info, [In] uint dwReserved);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(13)]
        void SetInfo([In] short Info, [In, MarshalAs(UnmanagedType.Struct)] object data);
        [MethodImpl(MethodImplOptions.InternalCall), DispId(14)]
        void Disconnect();
    }
}
