/*
 * A COM parameter collection whose only declared member is its enumerator; DefaultMember names
 * Item as its default member for late-bound callers.
 */
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	[DefaultMember("Item"), TypeIdentifier, ComImport, Guid("B047BE3C-F30A-49CA-89A1-C9F8E6DBB5CF")]
	public interface IZalviRoParameters : IEnumerable
	{
		/// <summary>
		/// DispId -4 is the standard new-enum dispatch ID, and the custom marshaler turns the COM
		/// IEnumVARIANT into a .NET IEnumerator.
		/// </summary>
		[DispId(-4)]
		[return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=4.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new IEnumerator GetEnumerator();
	}
}
