/*
 * COM column collection. DispId 0 makes the indexer the default member, and its key is marshaled
 * as a VARIANT, so the COM side decides which key types it accepts.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	[ComImport]
	[TypeIdentifier]
	[Guid("51924D4E-2B9B-4CA2-9D77-B28CC5ED3D71")]
	public interface IZalviRoColumns : IEnumerable
	{
		[DispId(0)]
		ZalviRoColumnXO this[[In] [MarshalAs(UnmanagedType.Struct)] object Variant]
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(0)]
			[return: MarshalAs(UnmanagedType.Interface)]
			get;
		}

		[DispId(1)]
		int Count
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			get;
		}
	}
}
