/*
 * COM data source that exposes its columns and row retrieval.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	[ComImport]
	[Guid("70431921-B766-4303-9CD0-DED592C3A8A9")]
	[TypeIdentifier]
	public interface IZalviRoData
	{
		[DispId(1)]
		ZalviRoColumnsXO Columns
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		bool AbortRow();

		/// <summary>
		/// Row results are marshaled as VARIANT and arrive as object, so callers must cast them to
		/// whatever the COM side returns.
		/// </summary>
		[DispId(6)]
		[return: MarshalAs(UnmanagedType.Struct)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		object FirstRows();

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(7)]
		[return: MarshalAs(UnmanagedType.Struct)]
		object NextRows();
	}
}
