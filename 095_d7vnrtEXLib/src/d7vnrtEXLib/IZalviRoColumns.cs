/*
 * A read-only COM collection of columns that can also be enumerated. It has a Count and a default
 * indexer (DispId 0) that takes any object, marshalled as a VARIANT, and returns a
 * ZalviRoColumnXO.
 */
using System;
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	[TypeIdentifier, ComImport, Guid("51924D4E-2B9B-4CA2-9D77-B28CC5ED3D71")]
	public interface IZalviRoColumns : IEnumerable
	{
		[DispId(1)]
		int Count { [DispId(1), MethodImpl(MethodImplOptions.InternalCall)] get; }

		[DispId(0)]
		ZalviRoColumnXO this [[In, MarshalAs(UnmanagedType.Struct)] object Variant] { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] get; }
	}
}
