/*
 * Declares a COM interface for storing and reading string values under string keys; keys and
 * values cross as BSTRs, and calls go through the runtime's COM interop.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace D7COOKIXLib
{
	[ComImport]
	[Guid("67BCFB40-DA90-11D1-BF8E-400000000113")]
	public interface ID7Cookie
	{
		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetStringAt([MarshalAs(UnmanagedType.BStr), In] string Key, [MarshalAs(UnmanagedType.BStr), In] string String);

		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetStringAt([MarshalAs(UnmanagedType.BStr), In] string Key);
	}
}
