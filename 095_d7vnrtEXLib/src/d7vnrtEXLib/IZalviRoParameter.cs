/*
 * A named COM parameter. Name is a read-only BSTR, and Value can be read and written as a VARIANT
 * through the same dispatch ID 3.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	[Guid("460E2405-0F23-4C26-89D1-39B336596D4B"), ComImport, TypeIdentifier]
	public interface IZalviRoParameter
	{
		[DispId(1)]
		string Name { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }

		[DispId(3)]
		object Value { [return: MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; [param: In, MarshalAs(UnmanagedType.Struct)] [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] set; }
	}
}
