using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	/// <summary>
	/// Extends IZalviRoData2. The DispIds continue from that interface, so 9 must not clash with
	/// one it already uses.
	/// </summary>
	[TypeIdentifier]
	[ComImport]
	[Guid("1222B5AA-D138-4D04-8067-FC7A5142E636")]
	public interface IZalviRoData3 : IZalviRoData2
	{
		[DispId(9)]
		[return: MarshalAs(UnmanagedType.BStr)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		string GetID7DataMonikerName([In] [MarshalAs(UnmanagedType.Struct)] object extra);
	}
}
