/*
 * Declares the embedded COM interface for a manager of export items. PrepareNewExport takes a
 * project path, an item type and a name, and returns an int of the kind that Enter, Delete and
 * DeleteEx accept as ID. BrowseExportItems fills a VARIANT passed by reference.
 */
using System;
using System.Runtime.InteropServices;

namespace D7VEMLib
{
    [Guid("7AA8A528-2396-49A7-842E-A9727916EA60")]
    [ComImport]
    [TypeIdentifier]
    public interface IVEMExportManager
    {
        [DispId(1)]

        int PrepareNewExport([In][MarshalAs(UnmanagedType.BStr)] string ProjectPath, [In] int ItemType, [In][MarshalAs(UnmanagedType.BStr)] string ItemName);

        [return: MarshalAs(UnmanagedType.Interface)]

        [DispId(2)]

        VEMExportItem Enter([In] int ID);

        [DispId(3)]

        void Delete([In] int ID);

        [DispId(4)]

        void BrowseExportItems([MarshalAs(UnmanagedType.Struct)] ref object ret);

        [DispId(6)]

        void DeleteEx([In] int ID, [In] bool bPurgeTempFiles);

        [return: MarshalAs(UnmanagedType.BStr)]

        [DispId(7)]

        string ConnectionID();
    }
}
