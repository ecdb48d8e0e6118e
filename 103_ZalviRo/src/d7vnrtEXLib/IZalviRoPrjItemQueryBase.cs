/*
 * Imported COM interface for a query item in a project, which IQuery extends with disposal and
 * data reader creation. It exposes descriptive text, the item's SQL data object, XML export and
 * OData cache settings. As with other ComImport interfaces, calls bind to vtable slots in
 * declaration order, so members must not be reordered or inserted, and the DispIds must keep
 * matching the COM type library.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	[ComImport]
	[Guid("BF47F811-B245-4DFD-B907-EF157187D695")]
	[TypeIdentifier]
	public interface IZalviRoPrjItemQueryBase
	{
		[DispId(1)]
		tagZalviRoProjectItemType Type
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			get;
		}

		[DispId(2)]
		string Name
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(2)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(3)]
		string NameOut
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(3)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(4)]
		bool Visible
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(4)]
			get;
		}

		[DispId(5)]
		string Details
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(5)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(6)]
		string DefaultDestination
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(6)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// Data and GetData2 both return IZalviRoSqlBase; GetData2 also passes the ensureQuietMode
		/// flag to the COM side.
		/// </summary>
		[DispId(7)]
		IZalviRoSqlBase Data
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(7)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(9)]
		void SaveXML([In] [MarshalAs(UnmanagedType.BStr)] string FileName);

		[DispId(10)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		string GetXML();

		[DispId(11)]
		[return: MarshalAs(UnmanagedType.Interface)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		IZalviRoSqlBase GetData2([In] bool ensureQuietMode);

		[DispId(13)]
		bool ODataEnabled
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(13)]
			get;
		}

		/// <summary>
		/// These cache settings arrive as plain ints, and their meaning is set by the COM side.
		/// </summary>
		[DispId(14)]
		int ODataCacheMode
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(14)]
			get;
		}

		[DispId(15)]
		int ODataCacheDelay
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(15)]
			get;
		}

		[DispId(16)]
		int ODataCacheDelayUnit
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(16)]
			get;
		}

		[DispId(17)]
		bool ODataGlobalCache
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(17)]
			get;
		}
	}
}
