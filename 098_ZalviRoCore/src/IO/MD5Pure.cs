using System;

namespace ZalviRo.Core.IO
{
	/// <summary>
	/// MD5 (RFC 1321) in managed code, so that it does not depend on a platform provider that a
	/// FIPS policy may refuse. Used for names, not for security.
	/// </summary>
	public class MD5Pure
	{
		private static readonly int[] Shifts = { 7, 12, 17, 22, 5, 9, 14, 20, 4, 11, 16, 23, 6, 10, 15, 21 };
		private static readonly uint[] K = new uint[64];

		static MD5Pure()
		{
			for (int i = 0; i < 64; i++)
			{
				K[i] = (uint)(long)Math.Floor(Math.Abs(Math.Sin(i + 1)) * 4294967296.0);
			}
		}

		public byte[] ComputeHash(byte[] input)
		{
			int paddedLength = ((input.Length + 8) / 64 + 1) * 64;
			var message = new byte[paddedLength];
			Array.Copy(input, message, input.Length);
			message[input.Length] = 0x80;
			ulong bitLength = (ulong)input.Length * 8;
			for (int i = 0; i < 8; i++)
			{
				message[paddedLength - 8 + i] = (byte)(bitLength >> (8 * i));
			}

			uint a0 = 0x67452301, b0 = 0xefcdab89, c0 = 0x98badcfe, d0 = 0x10325476;
			var m = new uint[16];
			for (int chunk = 0; chunk < paddedLength; chunk += 64)
			{
				for (int i = 0; i < 16; i++)
				{
					m[i] = BitConverter.ToUInt32(message, chunk + i * 4);
				}
				uint a = a0, b = b0, c = c0, d = d0;
				for (int i = 0; i < 64; i++)
				{
					uint f;
					int g;
					if (i < 16) { f = (b & c) | (~b & d); g = i; }
					else if (i < 32) { f = (d & b) | (~d & c); g = (5 * i + 1) % 16; }
					else if (i < 48) { f = b ^ c ^ d; g = (3 * i + 5) % 16; }
					else { f = c ^ (b | ~d); g = (7 * i) % 16; }
					f = f + a + K[i] + m[g];
					a = d; d = c; c = b;
					int s = Shifts[(i / 16) * 4 + i % 4];
					b = b + ((f << s) | (f >> (32 - s)));
				}
				a0 += a; b0 += b; c0 += c; d0 += d;
			}

			var hash = new byte[16];
			Array.Copy(BitConverter.GetBytes(a0), 0, hash, 0, 4);
			Array.Copy(BitConverter.GetBytes(b0), 0, hash, 4, 4);
			Array.Copy(BitConverter.GetBytes(c0), 0, hash, 8, 4);
			Array.Copy(BitConverter.GetBytes(d0), 0, hash, 12, 4);
			return hash;
		}
	}
}
