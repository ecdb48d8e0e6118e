/*
 * COM-imported interface whose members are bound by dispatch ID rather than vtable order, so each
 * call goes through the runtime to the registered COM object. It takes connection credentials, SQL
 * text, column indexes and table masks, and returns rows as BSTR strings.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
namespace DDIXLib
{
	[ComImport]
	[Guid("35568bc1-56c7-11d1-a9a8-10005a66ef5a")]
	[TypeIdentifier]
	public interface IDdi
	{
		// Connect 
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(1)]
		void Connect([In][MarshalAs(UnmanagedType.BStr)] string ConfigurationName, [In][MarshalAs(UnmanagedType.BStr)] string User, [In][MarshalAs(UnmanagedType.BStr)] string Password);
		/// <summary>
		/// The DispId values must match the COM type library, so the gap between 4 and 7 is kept
		/// rather than renumbered.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(2)]
		bool FirstData([In][MarshalAs(UnmanagedType.BStr)] string SQL);
		/// <summary>
		/// Index is a 16-bit short, so column positions above 32767 cannot be passed.
		/// </summary>
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(3)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetData([In] short Index);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(4)]
		bool NextData();
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(7)]
		int FirstTable([In][MarshalAs(UnmanagedType.BStr)] string Mask);
		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(8)]
		void AbortIntegration();
	}
}
