/*
 * Exposes the column collection of a data result, reached through IZalviRoSqlBase.Data, as one
 * read-only COM property.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace d7vnrtEXLib
{
	[Guid("70431921-B766-4303-9CD0-DED592C3A8A9"), ComImport, TypeIdentifier]
	public interface IZalviRoData
	{
		[DispId(1)]
		ZalviRoColumnsXO Columns { [return: MarshalAs(UnmanagedType.Interface)] [MethodImpl(MethodImplOptions.InternalCall), DispId(1)] get; }
	}
}
