/*
 * Embedded COM interop interface exposing a read-write physical path for a shared menu folder
 * item. Both accessors share dispatch id 6.
 */
using System;
using System.Runtime.InteropServices;
namespace SECHLPSXLib
{
#pragma warning disable 1591

	[ComImport, Guid("77CB3CAB-2F30-41DD-9B08-4D37D20A3A6A"), TypeIdentifier]
	public interface ID7MenuSharedFolderItemData
	{
	    [DispId(6)]
	    string PhysicalPath
	    {
	        [return: MarshalAs(UnmanagedType.BStr)]
	        [DispId(6)]
	        get;
	        [DispId(6)]
	        [param: In]
	        [param: MarshalAs(UnmanagedType.BStr)]
	        set;
	    }

	}
#pragma warning restore 1591
}
