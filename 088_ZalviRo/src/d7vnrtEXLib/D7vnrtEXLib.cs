/*
 * Declares the COM interfaces the project wrappers call, as local type-equivalent definitions:
 * [ComImport] and [TypeIdentifier] bind each interface to its COM type by GUID, DispId gives each
 * member's dispatch id, and MarshalAs fixes how strings, variants and interface pointers cross the
 * boundary. ICnDvnrt hands out a project, which opens, saves and closes files and exposes metadata
 * and item collections, and each item type exposes just a Name.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
    /// <summary>
    /// String get and set by name, both marshalled as BSTR; WFVMetaData forwards its Get and Set
    /// here unchanged.
    /// </summary>
    [ComImport]
    [TypeIdentifier]
    [Guid("B1162D5F-61FF-4E9A-8D64-972ADCBB2258")]
    public interface IZalviRoMetaData
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.BStr)]
        string Get([In][MarshalAs(UnmanagedType.BStr)] string Name);

        [DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
        void Set([In][MarshalAs(UnmanagedType.BStr)] string Name, [In][MarshalAs(UnmanagedType.BStr)] string Value);
    }

    /// <summary>
    /// Each of the four item interfaces exposes only a read-only Name at DispId 2; WFVProject casts
    /// enumerated collection items to them.
    /// </summary>
    [ComImport]
    [TypeIdentifier]
    [Guid("3DC4BC33-E09C-48E2-91A3-897365DD68D6")]
    public interface IZalviRoPrjItemCubeBase
    {
        [DispId(2)]
        string Name { [DispId(2), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("A7F8454D-6E36-476A-B166-EC353EE15D1C")]
    public interface IZalviRoPrjItemPivot
    {
        [DispId(2)]
        string Name { [DispId(2), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("BF47F811-B245-4DFD-B907-EF157187D695")]
    public interface IZalviRoPrjItemQueryBase
    {
        [DispId(2)]
        string Name { [DispId(2), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("D385434C-3277-4860-B727-3E8C799778DE")]
    public interface IZalviRoPrjItemReport
    {
        [DispId(2)]
        string Name { [DispId(2), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get; }
    }

    [ComImport]
    [TypeIdentifier]
    [Guid("AA97C9F3-9F45-47F2-B449-F75DBFCD86EC")]
    public interface IZalviRoProject
    {
        [DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
        void Close();

        [DispId(7)]
        ZalviRoQueryItemsXO Queries { [DispId(7), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(13)]
        ZalviRoReportItemsXO Reports { [DispId(13), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(14)]
        ZalviRoCubeItemsXO Cubes { [DispId(14), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        [DispId(15)]
        ZalviRoPivotItemsXO Pivots { [DispId(15), MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get; }

        /// <summary>
        /// Takes a VARIANT, so a caller can pass any object; WFVProject passes either a file path
        /// string or a byte array.
        /// </summary>
        [DispId(18), MethodImpl(MethodImplOptions.InternalCall)]
        void Open2([In][MarshalAs(UnmanagedType.Struct)] object Variant);

        /// <summary>
        /// WFVProject.Save calls this with a null file name.
        /// </summary>
        [DispId(19), MethodImpl(MethodImplOptions.InternalCall)]
        void SaveAs([In][MarshalAs(UnmanagedType.BStr)] string FileName);

        [DispId(20), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        ZalviRoMetaDataXO GetMetaData();
    }

    /// <summary>
    /// Factory interface; WFVProject takes a project from it, then releases the factory while
    /// keeping the project.
    /// </summary>
    [ComImport]
    [TypeIdentifier]
    [Guid("94D55C79-F343-4ED7-AF28-CA460A655F15")]
    public interface ICnDvnrt
    {
        [DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        IZalviRoProject GetProject();
    }
}
