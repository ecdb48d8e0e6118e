/*
 * Represents one query item of a project over COM: its name, its parameter collection, its XML, a
 * data call and three integer OData cache settings. Schema looks queries up by name in
 * IZalviRoProject.Queries and reads their parameters through the indexer below.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	[Guid("BF47F811-B245-4DFD-B907-EF157187D695"), ComImport, TypeIdentifier]
	public interface IZalviRoPrjItemQueryBase
	{
		[DispId(2)]
		string Name { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }

		/// <summary>
		/// COM exposes this indexer under the name Parameters; C# callers write query[n], and
		/// Schema passes 0.
		/// </summary>
		[IndexerName("Parameters")]
		[DispId(8)]
		ZalviRoParametersXO this[[In] int WndParent] { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall), DispId(8)] get; }

		[DispId(10)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetXML();

		/// <summary>
		/// Returns an IZalviRoSqlBase, whose Data property leads to the result's columns.
		/// </summary>
		[DispId(11), MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IZalviRoSqlBase GetData2([In] bool ensureQuietMode);

		[DispId(14)]
		int ODataCacheMode { [MethodImpl(MethodImplOptions.InternalCall), DispId(14)] get; }

		[DispId(15)]
		int ODataCacheDelay { [MethodImpl(MethodImplOptions.InternalCall), DispId(15)] get; }

		[DispId(16)]
		int ODataCacheDelayUnit { [MethodImpl(MethodImplOptions.InternalCall), DispId(16)] get; }
	}
}
