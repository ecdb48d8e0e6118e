/*
 * Declares the embedded COM office interface that VemOffice wraps. It returns string IDs from
 * Subscribe and SubscribeEx, enters an ID to get a VEMExportManager, deletes by ID or all at once,
 * creates objects by ProgID and signals output changes. VemOffice forwards every member unchanged.
 */
using System;
using System.Runtime.InteropServices;

namespace D7VEMLib
{
    [Guid("1B2F569D-5732-419F-96CD-B55FC07025BD")]
    [ComImport]
    [TypeIdentifier]
    public interface IVEMOffice
    {
        [return: MarshalAs(UnmanagedType.BStr)]

        [DispId(1)]

        string Subscribe();

        [return: MarshalAs(UnmanagedType.Interface)]

        [DispId(2)]

        VEMExportManager Enter([In][MarshalAs(UnmanagedType.BStr)] string ID);

        [DispId(3)]

        void Delete([In][MarshalAs(UnmanagedType.BStr)] string ID);

        [return: MarshalAs(UnmanagedType.IUnknown)]

        [DispId(4)]

        object CreateObject([In][MarshalAs(UnmanagedType.BStr)] string ProgID);

        [return: MarshalAs(UnmanagedType.BStr)]

        [DispId(5)]

        string SubscribeEx([In][MarshalAs(UnmanagedType.BStr)] string ConnectionID);

        [DispId(6)]

        void BrowseSubscribers([MarshalAs(UnmanagedType.Struct)] ref object ret);

        [DispId(7)]

        void DeleteAll();

        [DispId(8)] 

        void OnOutputsChanged();
    }
}
