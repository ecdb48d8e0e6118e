/*
 * COM parameter collection. foreach works through IEnumerable, and the DispId 0 indexer is the
 * default member, taking any VARIANT key and returning ZalviRoParameterXO.
 */
using System.Collections;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	[TypeIdentifier]
	[ComImport]
	[Guid("B047BE3C-F30A-49CA-89A1-C9F8E6DBB5CF")]
	public interface IZalviRoParameters : IEnumerable
	{
		[DispId(0)]
		ZalviRoParameterXO this[[In] [MarshalAs(UnmanagedType.Struct)] object Variant]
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
