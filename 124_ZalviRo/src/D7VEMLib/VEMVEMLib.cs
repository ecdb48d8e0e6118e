/*
 * Declares managed COM interop views of an external component's interfaces, plus an enum of
 * project item kinds. A provider hands out an office object, whose Enter takes a string ID and
 * returns an export manager. The manager's PrepareNewExport returns an int, its Enter, Delete and
 * DeleteEx take int IDs, and its Enter returns an export item. The item's export calls each take a
 * connection-infos object. Every member is a runtime-implemented call, so these signatures only
 * fix how arguments cross the COM boundary.
 */
using System;
using System.Collections.Concurrent;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace D7VEMLib
{
	/// <summary>
	/// The Guid and the member order must match the server's vtable, so never reorder or insert
	/// members.
	/// </summary>
	[ComImport]
	[Guid("F64E6A97-A4BD-4117-8FEA-97E6F2C07305")]
	public interface IVEMOfficeProvider
	{
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IVEMOffice GetVEMOffice([In] int flags, [In][MarshalAs(UnmanagedType.Struct)] object extra);
	}

	/// <summary>
	/// Enter and Delete take a string ID of the same BSTR type that Subscribe and SubscribeEx
	/// return.
	/// </summary>
	[ComImport]
	[Guid("1B2F569D-5732-419F-96CD-B55FC07025BD")]
	public interface IVEMOffice
	{
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string Subscribe();

		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		VEMExportManager Enter([MarshalAs(UnmanagedType.BStr), In] string ID);

		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Delete([MarshalAs(UnmanagedType.BStr), In] string ID);

		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IUnknown)]
		object CreateObject([MarshalAs(UnmanagedType.BStr), In] string ProgID);

		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string SubscribeEx([MarshalAs(UnmanagedType.BStr), In] string ConnectionID);

		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void BrowseSubscribers([MarshalAs(UnmanagedType.Struct)] ref object ret);

		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void DeleteAll();

		[DispId(8)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void OnOutputsChanged();
	}

	[ComImport]
	[Guid("7AA8A528-2396-49A7-842E-A9727916EA60")]
	public interface IVEMExportManager
	{
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int PrepareNewExport([MarshalAs(UnmanagedType.BStr), In] string ProjectPath, [In] int ItemType, [MarshalAs(UnmanagedType.BStr), In] string ItemName);

		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		VEMExportItem Enter([In] int ID);

		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Delete([In] int ID);

		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void BrowseExportItems([MarshalAs(UnmanagedType.Struct)] ref object ret);

		/// <summary>
		/// DispId values need not be consecutive; the vtable slot follows declaration order, while
		/// the DispId matters only for IDispatch calls. Without a MarshalAs, this bool crosses as a
		/// VARIANT_BOOL (-1 for true, 0 for false).
		/// </summary>
		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void DeleteEx([In] int ID, [In] bool bPurgeTempFiles);

		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string ConnectionID();
	}

	[ComImport]
	[Guid("F4BC9888-8598-4A0D-B312-A5F986132AAF")]
	public interface IVEMExportItem
	{
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int ExportHTML([In][MarshalAs(UnmanagedType.Interface)] VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos, [MarshalAs(UnmanagedType.BStr), In] string PreferredTempPath, [In] int ExportFlags);

		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ExportPDF([In][MarshalAs(UnmanagedType.Interface)] VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos, [MarshalAs(UnmanagedType.BStr), In] string PreferredTempPath, [In] int ExportFlags);

		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void ExportOutputFormat([In][MarshalAs(UnmanagedType.Interface)] VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos, [MarshalAs(UnmanagedType.BStr), In] string OutputFormatName, [MarshalAs(UnmanagedType.BStr), In] string InitialFile, [MarshalAs(UnmanagedType.BStr), In] string Topic, [MarshalAs(UnmanagedType.BStr), In] string FileNameOutFormat, [MarshalAs(UnmanagedType.BStr), In] string PreferredTempPath, [In] int ExportFlags);

		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void EndExport();

		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetPagePath([In] int index);

		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetElementPath([In] int index, [MarshalAs(UnmanagedType.BStr), In] string Identifier);

		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void AddObject([MarshalAs(UnmanagedType.BStr), In] string Identifier, [MarshalAs(UnmanagedType.IUnknown), In] object pInterface);

		[DispId(8)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		object GetParameters([In][MarshalAs(UnmanagedType.Interface)] VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos);

		[DispId(9)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetDefaultDestination();

		[DispId(10)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GenerateJSONParameters([In][MarshalAs(UnmanagedType.Interface)] VEMGetDatabaseConnectionInfos pGetDatabaseConnectionInfos);

		/// <summary>
		/// The read-only properties below each expose a single get accessor that carries the
		/// property's own DispId.
		/// </summary>
		[DispId(11)]
		int State
		{
			[DispId(11)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(12)]
		string ProjectName
		{
			[DispId(12)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(13)]
		int ItemType
		{
			[DispId(13)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
		}

		[DispId(14)]
		string ItemName
		{
			[DispId(14)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(15)]
		string LEOItemID
		{
			[DispId(15)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
	}

	[ComImport]
	[Guid("947C05F6-88A8-4741-BFA1-732A8FF582B1")]
	public interface IVEMGetDatabaseConnectionImpersonationInfos
	{
		/// <summary>
		/// A property with get and set fills two consecutive vtable slots in the declared order,
		/// get first, so swapping the accessors would misroute calls.
		/// </summary>
		[DispId(1)]
		int ClientProcessID
		{
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(1)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		[DispId(2)]
		int ClientThreadID
		{
			[DispId(2)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			get;
			[DispId(2)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			set;
		}

		[DispId(3)]
		object extra
		{
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
			[DispId(3)]
			[MethodImpl(MethodImplOptions.InternalCall)]
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}
	}
}

namespace PROJECTLib
{
	/// <summary>
	/// Values must match the type library's enum.
	/// </summary>
	public enum d7projectItemType
	{
		/// <summary>
		/// Only this member and the next lack initializers; d7prjItemUnknown is 0 and
		/// d7prjItemQuery, following it, becomes 1. The remaining explicit values make their listed
		/// order irrelevant to numbering.
		/// </summary>
		d7prjItemUnknown,
		d7prjItemQuery,
		d7prjItemDDISql = 5,
		d7prjItemReport = 2,
		d7prjItemReportbook = 6,
		d7prjItemPivot = 3,
		d7prjItemCube = 4,
		d7prjItemCubeConnect = 7
	}
}
