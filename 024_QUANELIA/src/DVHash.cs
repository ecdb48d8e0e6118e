/*
 * Hashes the UTF-8 bytes of a string with MD5 and returns the digest as lowercase hexadecimal.
 */
using System;
using System.Security.Cryptography;

namespace QUANELIA
{
	using System;
	using System.Text;
	using System.Security.Cryptography;
	using System.Runtime.InteropServices;

	[Guid("B85F8068-9992-4393-990C-21309ECF36A8")]
	[ComVisible(true)]
	public class DVHash : IDVHash
	{
		public string GetMD5Hash(string input)
		{
			MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();

			byte[] data = System.Text.Encoding.UTF8.GetBytes(input);
			data = md5Hasher.ComputeHash(data);

			StringBuilder sBuilder = new StringBuilder();

			// Convert the byte array to hexadecimal string
			foreach (byte d in data)
			{
				// The x2 format gives two hex digits per byte, so the 16-byte digest becomes 32
				// characters.
				sBuilder.Append(d.ToString("x2"));
			}
	
			return sBuilder.ToString();
		}
	}
}
