/*
 * Fixed 96-byte sequential layout with one declared long field.
 */
using System.Runtime.InteropServices;

namespace BRAROVEX {
[StructLayout(LayoutKind.Sequential, Size = 96)]
internal struct CSimpleLogFileWriter {
	private long _opaque;
}
}
