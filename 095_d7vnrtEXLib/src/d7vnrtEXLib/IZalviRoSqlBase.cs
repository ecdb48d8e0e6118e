/*
 * The result of IZalviRoPrjItemQueryBase.GetData2. Its only member, Data, leads to the result's
 * column collection.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	[Guid("7FD1C702-01DC-4609-8C73-72CAB89153E1"), TypeIdentifier, ComImport]
	public interface IZalviRoSqlBase
	{
		[DispId(1)]
		IZalviRoData Data { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
	}
}
