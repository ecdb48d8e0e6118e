/*
 * Symmetric encryption helper exposed to COM. It uses Rijndael with a key and IV held in fields,
 * converts text to UTF-8 and carries ciphertext as Base64. An Initialize overload must run before
 * Encrypt or Decrypt, since both read _Key and _IV. Encrypt2 and Decrypt2 derive the key from a
 * password and the fixed Salt on every call and mark their output with the ENC2 prefix. Decrypt2
 * passes unmarked input through TrimTags instead of decrypting it.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.IO;

namespace QUANELIA
{
	
	[Guid("C475A7A8-153A-4e66-8096-5B340832E316")]
	[ComVisible(true)]
	public class DVAES : IDVAES
	{
		public const string Salt = "un peu de sel";
        private const string ENC2Prefix = "ENC2 ";
        
        private byte[] _Key;
		private byte[] _IV;

		public void Initialize(string password, string salt)
		{
			byte[] passwordBytes = System.Text.Encoding.Default.GetBytes(salt);
			PasswordDeriveBytes p = new PasswordDeriveBytes(password, passwordBytes);
			// One derivation object yields the key first and then the IV: the first 32 bytes give
			// a 256-bit key and the next 16 bytes give the IV, so swapping these calls changes
			// both.
			_Key = p.GetBytes(32);
			_IV = p.GetBytes(16);
		}

		public void Initialize(byte[] key, byte[] iv)
		{
			_Key = key;
			_IV = iv; 
		}

		private string EncryptAscii2Base64(string ClearText)
		{
			return EncryptBytes2Base64(System.Text.Encoding.UTF8.GetBytes(ClearText));
	
			}

		private string EncryptBytes2Base64(byte[] data)
		{
			RijndaelManaged rd = new RijndaelManaged();
			ICryptoTransform encryptor = rd.CreateEncryptor(_Key, _IV); 
			MemoryStream ms = new MemoryStream();
			CryptoStream csEncrypt = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
			csEncrypt.Write(data, 0, data.Length);
			// FlushFinalBlock writes the padded last block, without which ms would lack the final
			// block of ciphertext.
			csEncrypt.FlushFinalBlock();
			return Convert.ToBase64String(ms.ToArray());
		}


		private string DecryptBase64ToAscii(string Base64EncryptedData, bool AcceptClearText)
		{
			try
			{
				byte[] b = DecryptBase64ToBytes(Base64EncryptedData);
				return System.Text.Encoding.UTF8.GetString(b, 0, b.Length);
			}
			catch (Exception e)
			{
				// With AcceptClearText, input that fails Base64 decoding or decryption is returned
				// unchanged, as if it were plain text.
				if (AcceptClearText)
				{
					return Base64EncryptedData;
				}
				else
				{
					throw e;
				}
			}
		}

		private byte[] DecryptBase64ToBytes(string Base64EncryptedData)
		{
			byte[] encBytes = Convert.FromBase64String(Base64EncryptedData);
			RijndaelManaged rd = new RijndaelManaged();
			ICryptoTransform decryptor = rd.CreateDecryptor(_Key, _IV);
			MemoryStream ms = new MemoryStream(encBytes);
			CryptoStream csDecrypt = new CryptoStream(ms, decryptor, CryptoStreamMode.Read);
			// Plaintext is never longer than its ciphertext, so encBytes.Length bounds the buffer;
			// only the tot bytes that Read reported are copied out.
			byte[] b = new byte[encBytes.Length];
			int tot = (int)csDecrypt.Read(b, 0, b.Length);
			byte[] result = new byte[tot];
			Array.Copy(b, result, tot);
			return result;
		}
		
		public string Encrypt(string text) 
		{
			return EncryptAscii2Base64(text);
		}

		public string EncryptBytes(byte[] data) 
		{
			return EncryptBytes2Base64(data);
		}

		public string Decrypt(string text)
		{
			return DecryptBase64ToAscii(text, false);
		}

		public byte[] DecryptBytes(string input)
		{
			return DecryptBase64ToBytes(input);
		}

		public string Encrypt2(string text1, string text2)
		{
			Initialize(text2, DVAES.Salt);
            return ENC2Prefix + EncryptAscii2Base64(text1);
		}

		public string Decrypt2(string text1, string text2)
		{
			if (text1.StartsWith(ENC2Prefix))
			{
				Initialize(text2, DVAES.Salt);
                return DecryptBase64ToAscii(text1.Replace(ENC2Prefix, ""), false);
			}
			else
			{
				try
				{
					return (new DVMisc()).TrimTags(text1); // specialement pour xml dans sql (ajoute un \n et des tags]
				}
				catch
				{
					return text1;
				}
			}
		}
	}
}
