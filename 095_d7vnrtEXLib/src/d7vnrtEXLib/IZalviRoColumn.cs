/*
 * Describes one result column as a COM interface with read-only properties, each on a fixed
 * dispatch ID: its tagZalviRoDataType type, length, decimal count and BSTR heading.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	[Guid("85ECED17-CC5E-448B-B9D0-788E0F745316"), ComImport, TypeIdentifier]
	public interface IZalviRoColumn
	{
		[DispId(2)]
		tagZalviRoDataType Type { [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }

		[DispId(3)]
		int Length { [MethodImpl(MethodImplOptions.InternalCall), DispId(3)] get; }

		[DispId(4)]
		short Decimal { [MethodImpl(MethodImplOptions.InternalCall), DispId(4)] get; }

		[DispId(5)]
		string Heading { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall), DispId(5)] get; }
	}
}
