/*
 * Declares the embedded COM interop interface for one export item; the client wrapper
 * IVemExportItem extends it. Each export call takes a VEMGetDatabaseConnectionInfos, a preferred
 * temp path and integer flags. ExportOutputFormat also takes a named output format plus an initial
 * file, topic and file name pattern. Paths come back by index through GetPagePath and
 * GetElementPath, and five read-only properties describe the item. Because the interface is
 * imported, member order defines the vtable slots, so members must not be reordered or removed.
 */
using System;
using System.Runtime.InteropServices;

namespace D7VEMLib
{
    [Guid("F4BC9888-8598-4A0D-B312-A5F986132AAF")]
    [ComImport]
    [TypeIdentifier]
    public interface IVEMExportItem
    {
        /// <summary>
        /// Of the three export calls, only this one returns an int to the caller; ExportPDF and
        /// ExportOutputFormat return nothing.
        /// </summary>
        [DispId(1)]

        int ExportHTML([In][MarshalAs(UnmanagedType.Interface)] VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos, [In][MarshalAs(UnmanagedType.BStr)] string PreferredTempPath, [In] int ExportFlags);

        [DispId(2)]

        void ExportPDF([In][MarshalAs(UnmanagedType.Interface)] VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos, [In][MarshalAs(UnmanagedType.BStr)] string PreferredTempPath, [In] int ExportFlags);

        [DispId(3)]

        void ExportOutputFormat([In][MarshalAs(UnmanagedType.Interface)] VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos, [In][MarshalAs(UnmanagedType.BStr)] string OutputFormatName, [In][MarshalAs(UnmanagedType.BStr)] string InitialFile, [In][MarshalAs(UnmanagedType.BStr)] string Topic, [In][MarshalAs(UnmanagedType.BStr)] string FileNameOutFormat, [In][MarshalAs(UnmanagedType.BStr)] string PreferredTempPath, [In] int ExportFlags);

        [DispId(4)]

        void EndExport();

        [return: MarshalAs(UnmanagedType.BStr)]

        [DispId(5)]

        string GetPagePath([In] int index);

        [return: MarshalAs(UnmanagedType.BStr)]

        [DispId(6)]

        string GetElementPath([In] int index, [In][MarshalAs(UnmanagedType.BStr)] string Identifier);

        /// <summary>
        /// The item receives the object as a raw IUnknown pointer, filed under the given string
        /// identifier.
        /// </summary>
        [DispId(7)]

        void AddObject([In][MarshalAs(UnmanagedType.BStr)] string Identifier, [In][MarshalAs(UnmanagedType.IUnknown)] object pInterface);


        /// <summary>
        /// The parameters come back as an IDispatch object.
        /// IVemExportItem.GetParametersAsEnumerable takes the same connection infos type and offers
        /// an IEnumerable&lt;object&gt; form instead.
        /// </summary>
        [return: MarshalAs(UnmanagedType.IDispatch)]

        [DispId(8)]

        object GetParameters([In][MarshalAs(UnmanagedType.Interface)] VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos);

        [return: MarshalAs(UnmanagedType.BStr)]

        [DispId(9)]

        string GetDefaultDestination();

        [return: MarshalAs(UnmanagedType.BStr)]

        [DispId(10)]

        string GenerateJSONParameters([In][MarshalAs(UnmanagedType.Interface)] VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos);

        /// <summary>
        /// State through LEOItemID are getters only, and their DispIds 11 to 15 continue the
        /// numbering after the methods.
        /// </summary>
        int State
        {
            [DispId(11)]

            get;
        }

        string ProjectName

        {

            [DispId(12)]
            [return: MarshalAs(UnmanagedType.BStr)]

            get;

        }

        int ItemType

        {

            [DispId(13)]

            get;

        }

        string ItemName

        {

            [DispId(14)]
            [return: MarshalAs(UnmanagedType.BStr)]

            get;

        }

        string LEOItemID

        {

            [DispId(15)]
            [return: MarshalAs(UnmanagedType.BStr)]

            get;

        }
    }
}
