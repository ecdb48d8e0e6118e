/*
 * Declares a creatable COM class and its dual interface for .NET interop; a call to
 * GetMMCSnapInHTMLLink goes to the COM object and returns the result as an IDispatch reference.
 */
namespace Interop.MMCSnapInHTMLLink
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Creating this class with new makes the runtime activate the COM object registered under this
	/// Guid.
	/// </summary>
	[Guid("55E1B065-657E-4230-9330-EDC1A4FE5AC9")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FCanCreate)]
	public class GetMMCSnapInHTMLLinkXOClass : IGetMMCSnapInHTMLLinkXO, GetMMCSnapInHTMLLinkXO
	{
		[DispId(1)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		public virtual extern object GetMMCSnapInHTMLLink();
	}

	[ComImport]
	[Guid("E3A396AB-5CEB-4935-AF53-909834049414")]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	public interface IGetMMCSnapInHTMLLinkXO
	{
		/// <summary>
		/// DispId 1 matches the class method, so late-bound calls reach the same member.
		/// </summary>
		[DispId(1)]
		[return: MarshalAs(UnmanagedType.IDispatch)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		object GetMMCSnapInHTMLLink();
	}
}
