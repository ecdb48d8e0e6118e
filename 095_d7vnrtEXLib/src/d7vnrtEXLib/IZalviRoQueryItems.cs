/*
 * A COM collection of query items that can be looked up by name through the default indexer
 * (DispId 0) and enumerated. DispId -4 together with the custom marshaler maps COM enumeration
 * onto IEnumerator.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	[ComImport, TypeIdentifier, Guid("DE221B2C-5DF6-4DC0-8E45-FC8DD98E7F6E")]
	public interface IZalviRoQueryItems : IEnumerable
	{
		/// <summary>
		/// The name is marshalled as a BSTR and the item comes back as IZalviRoPrjItemQueryBase.
		/// </summary>
		[DispId(0)]
		IZalviRoPrjItemQueryBase this[[In, MarshalAs(UnmanagedType.BStr)] string ItemName] { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall), DispId(0)] get; }

		[MethodImpl(MethodImplOptions.InternalCall)]
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		new IEnumerator GetEnumerator();
	}
}
