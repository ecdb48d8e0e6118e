using System;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	/// <summary>
	/// Declares an existing COM interface rather than defining a new one, so the GUID must match
	/// the one the host registers, or casting the host object to it fails at runtime.
	/// </summary>
	[ComImport]
	[Guid("94D55C79-F343-4ED7-AF28-CA460A655F15")]
	public interface ICnDvnrt
	{
		/// <summary>
		/// The dispatch ID is the fixed member number callers bind to through IDispatch, and the
		/// return marshals as a COM interface pointer.
		/// </summary>
		[DispId(1)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IZalviRoProject GetProject();
	}

	/// <summary>
	/// enum for project items
	/// </summary>
	public enum tagZalviRoProjectItemType
	{
		/// <summary>
		/// ZalviRoPrjItemUnknown
		/// </summary>
		ZalviRoPrjItemUnknown = 0,
		/// <summary>
		/// ZalviRoPrjItemQuery
		/// </summary>
		ZalviRoPrjItemQuery = 1,
		/// <summary>
		/// ZalviRoPrjItemDDISql
		/// </summary>
		ZalviRoPrjItemDDISql = 5,
		/// <summary>
		/// ZalviRoPrjItemReport
		/// </summary>
		ZalviRoPrjItemReport = 2,
		/// <summary>
		/// ZalviRoPrjItemReportbook
		/// </summary>
		ZalviRoPrjItemReportbook = 6,
		/// <summary>
		/// ZalviRoPrjItemPivot
		/// </summary>
		ZalviRoPrjItemPivot = 3,
		/// <summary>
		/// ZalviRoPrjItemCube
		/// </summary>
		ZalviRoPrjItemCube = 4,
		/// <summary>
		/// ZalviRoPrjItemCubeConnect
		/// </summary>
		ZalviRoPrjItemCubeConnect = 7
	}
}
