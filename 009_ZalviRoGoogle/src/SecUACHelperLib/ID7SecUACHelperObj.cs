/*
 * Declares, for COM interop, a method that writes a string registry value under a subkey of the
 * key given by an integer handle.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace SecUACHelperLib
{
	[ComImport]
	[Guid("7F39F96B-BC89-4B87-95CE-6B18EA09448F")]
	[TypeIdentifier]
	public interface ID7SecUACHelperObj
	{
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(9)]
		void RegWriteString([In] int lKey, [In] [MarshalAs(UnmanagedType.BStr)] string bstrSubkey, [In] [MarshalAs(UnmanagedType.BStr)] string bstrValueName, [In] [MarshalAs(UnmanagedType.BStr)] string bstrValue);
	}
}
