/*
 * Read-only COM view of one column's metadata. TypeIdentifier marks it for type equivalence, so it
 * matches the interface by GUID and not by assembly.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	[Guid("85ECED17-CC5E-448B-B9D0-788E0F745316"), TypeIdentifier]
	[ComImport]
	public interface IZalviRoColumn
	{
		[DispId(1)]
		string Name
		{
			// InternalCall with no body means the runtime forwards the call to the COM object;
			// string results come back as BSTRs converted to .NET strings.
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(1)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(2)]
		tagZalviRoDataType Type
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(2)]
			get;
		}

		[DispId(3)]
		int Length
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(3)]
			get;
		}

		[DispId(4)]
		short Decimal
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(4)]
			get;
		}

		[DispId(5)]
		string Heading
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(5)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}

		[DispId(9)]
		string Description
		{
			[MethodImpl(MethodImplOptions.InternalCall)]
			[DispId(9)]
			[return: MarshalAs(UnmanagedType.BStr)]
			get;
		}
	}
}
