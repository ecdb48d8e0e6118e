/*
 * Stand-in for the Windows oleaut32.dll function SysStringLen, which 098, 051 and 039 call by
 * DllImport("oleaut32.dll") to size the BSTR that Marshal.SecureStringToBSTR makes
 * (Strings.Extensions.ToNonSecureString); Mono on Linux has no oleaut32.
 * ZalviRo/ZalviRo.csproj builds it with gcc into liboleaut32.so beside the library.
 *
 * A BSTR points at its UTF-16 text; the 4 bytes before it hold the text's length in bytes
 * (Mono's Marshal lays BSTRs out the same way).
 */
#include <stdint.h>
#include <string.h>

uint32_t SysStringLen(const uint16_t *bstr)
{
    uint32_t bytes;
    if (!bstr) return 0;
    memcpy(&bytes, (const char *)bstr - 4, 4);
    return bytes / 2;
}
