/*
 * Reserves an opaque 376-byte native C++ layout; only the first long is declared.
 */
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;
using System.Reflection.Emit;

[StructLayout(LayoutKind.Sequential, Size = 376), NativeCppClass]
internal struct CZalviRoSapERPConnectUnsafeApp
{
	private long data;
}
