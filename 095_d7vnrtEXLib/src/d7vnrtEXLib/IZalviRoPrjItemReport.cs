/*
 * Exposes only the read-only name of a project's report item, as a BSTR on dispatch ID 2.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	[Guid("D385434C-3277-4860-B727-3E8C799778DE"), ComImport, TypeIdentifier]
	public interface IZalviRoPrjItemReport
	{
		[DispId(2)]
		string Name { [return: MarshalAs(UnmanagedType.BStr)] [MethodImpl(MethodImplOptions.InternalCall), DispId(2)] get; }
	}
}
