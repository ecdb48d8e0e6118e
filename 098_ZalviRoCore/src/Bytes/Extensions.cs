/*
 * Byte-array helpers: content comparison through NativeMethods.memcmp, zeroing in place, Base64Url
 * text and uppercase hex text.
 */
using System;

namespace ZalviRo.Core.Bytes
{
	public static class Extensions
	{
        private const string HexAlphabet = "0123456789ABCDEF";

        public static bool BytesAreEquals( this byte[] b1, byte[] b2 )
        {
            if (b1.Length != b2.Length) return false;

            // memcmp is given b1.Length for both arrays, so lengths are checked first; zero means
            // equal.
            return NativeMethods.memcmp(b1, b2, b1.Length) == 0;
        }

        public static void Wipe( this byte[] bytes )
        {
            for( int i = 0; i < bytes.Length; i++ )
            {
                bytes[i] = 0;
            }
        }

        public static string Base64ToBase64Url(this byte[] bytes)
        {
            // Standard Base64 is produced first, then converted by the string extension.
            return Strings.Extensions.Base64ToBase64Url(Convert.ToBase64String(bytes));
        }

        public static string ToHexString( this byte[] bytes )
        {
            var c = new char[bytes.Length*2];
            
            for (int bx = 0; bx < bytes.Length; ++bx)
            {
                // High nibble first, so 0x3C becomes "3C".
                c[bx*2] = HexAlphabet[ bytes[bx] >> 4];
                c[bx*2 + 1] = HexAlphabet[ bytes[bx] & 0x0F ];
            }

            return new string(c);
        }
	}
}
