/*
 * Declares COM interop types matched to a type library by identity: two interfaces whose members
 * return COM interface pointers, and four enums whose numeric values must equal the library's.
 * ICnDvnrt.GetProject returns a project object, and IZalviRoSqlBase.Data returns a data object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	/// <summary>
	/// TypeIdentifier with this Guid makes the runtime treat this interface as the same type as any
	/// other declaration carrying that Guid, so the Guid must not change.
	/// </summary>
	[TypeIdentifier]
	[Guid("7FD1C702-01DC-4609-8C73-72CAB89153E1")]
	[ComImport]
	public interface IZalviRoSqlBase
	{
		[DispId(1)]
		IZalviRoData Data
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}
	}

	[TypeIdentifier]
	[Guid("94D55C79-F343-4ED7-AF28-CA460A655F15")]
	[ComImport]
	public interface ICnDvnrt
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IZalviRoProject GetProject();
	}

	/// <summary>
	/// Members are out of numeric order; unassigned ones take their position, so
	/// ZalviRoPrjItemUnknown is 0 and ZalviRoPrjItemQuery is 1.
	/// </summary>
	[TypeIdentifier("87CB882D-792A-44F4-B9A2-56B5418670E1", "d7vnrtEXLib.tagZalviRoProjectItemType")]
	public enum tagZalviRoProjectItemType
	{
		ZalviRoPrjItemUnknown,
		ZalviRoPrjItemQuery,
		ZalviRoPrjItemDDISql = 5,
		ZalviRoPrjItemReport = 2,
		ZalviRoPrjItemReportbook = 6,
		ZalviRoPrjItemPivot = 3,
		ZalviRoPrjItemCube = 4,
		ZalviRoPrjItemCubeConnect = 7
	}

	[TypeIdentifier("87CB882D-792A-44F4-B9A2-56B5418670E1", "d7vnrtEXLib.tagZalviRoProjectGetSetOptions")]
	public enum tagZalviRoProjectGetSetOptions
	{
		UseWebPortalConnectionCache = 1,
		/// <summary>
		/// Takes 2, one past UseWebPortalConnectionCache.
		/// </summary>
		SetClientProcessAndThreadIDs
	}

	[TypeIdentifier("87CB882D-792A-44F4-B9A2-56B5418670E1", "d7vnrtEXLib.tagZalviRoDataType")]
	public enum tagZalviRoDataType
	{
		d7tUnknown = 0,
		d7tString = 2,
		d7tLong = 4,
		d7tDouble = 5,
		d7tDate = 7,
		d7tTime = 8,
		d7tTimeStamp = 9
	}

	/// <summary>
	/// Member values mirror tagZalviRoDataType one for one, e.g. vsDouble and d7tDouble are both 5.
	/// </summary>
	[TypeIdentifier("87CB882D-792A-44F4-B9A2-56B5418670E1", "d7vnrtEXLib.tagZalviRoDataTypeEnum")]
	public enum tagZalviRoDataTypeEnum
	{
		vsUnknown = 0,
		vsString = 2,
		vsLong = 4,
		vsDouble = 5,
		vsDate = 7,
		vsTime = 8,
		vsTimeStamp = 9
	}
}
