/*
 * COM parameter whose Value is read and written as a VARIANT in both directions.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	[ComImport]
	[Guid("460E2405-0F23-4C26-89D1-39B336596D4B")]
	[TypeIdentifier]
	public interface IZalviRoParameter
	{
		[DispId(1)]
		string Name
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		/// <summary>
		/// Typed with tagZalviRoDataTypeEnum, not the tagZalviRoDataType used by columns and query
		/// fields.
		/// </summary>
		[DispId(2)]
		tagZalviRoDataTypeEnum Type
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(2)]
			get;
		}

		[DispId(3)]
		object Value
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(3)]
			[return: MarshalAs(UnmanagedType.Struct)]
			get;
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(3)]
			[param: In]
			[param: MarshalAs(UnmanagedType.Struct)]
			set;
		}
	}
}
