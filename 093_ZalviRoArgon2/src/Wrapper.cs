/*
 * Calls a native Argon2 library through P/Invoke to hash and verify passwords with Argon2id, and
 * parses encoded Argon2 strings. Passwords are turned into UTF-8 bytes before each native call. A
 * nonzero native return code is cast to Argon2ExceptionType and thrown as an Argon2Exception. That
 * exception calls GetErrorMessage, which reads the library's own error text. Parse works only on
 * managed strings: it splits the encoded form on '$', reads the key/value costs with
 * ParseParameters and GetIntParam, and decodes the salt and hash with DecodeBase64.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace ZalviRo.Argon2
{
    public class Wrapper
    {
        /// <summary>
        /// Lengths are passed as UIntPtr so that they match the native size_t width on both 32-bit
        /// and 64-bit processes.
        /// </summary>
        [DllImport("Argon2OptDll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        // original : int argon2id_hash_encoded(const uint32_t t_cost, const uint32_t m_cost, const uint32_t parallelism, const void* pwd, const size_t pwdlen, const void* salt, const size_t saltlen, const size_t hashlen, char* encoded, const size_t encodedlen);
        private static extern int argon2id_hash_encoded(uint t_cost, UInt32 m_cost, UInt32 parallelism, byte[] pwd, UIntPtr pwdlen, byte[] salt, UIntPtr saltlen, UIntPtr hashlen, StringBuilder encoded, UIntPtr encodedlen); 

        [DllImport("Argon2OptDll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        // original: int argon2id_hash_raw(const uint32_t t_cost, const uint32_t m_cost, const uint32_t parallelism, const void* pwd, const size_t pwdlen, const void* salt, const size_t saltlen, void* hash, const size_t hashlen);
        private static extern int argon2id_hash_raw(uint t_cost, UInt32 m_cost, UInt32 parallelism, byte[] pwd, UIntPtr pwdlen, byte[] salt, UIntPtr saltlen, StringBuilder hash, UIntPtr hashlen);

        [DllImport("Argon2OptDll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        // original: int argon2id_verify(const char* encoded, const void* pwd, const size_t pwdlen);
        private static extern int argon2id_verify(string encoded, byte[] pwd, UIntPtr pwdlen);

        [DllImport("Argon2OptDll.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
        // original: const char* argon2_error_message(int error_code)
        public static extern IntPtr argon2_error_message(int error_code);

        /// <summary>
        /// A null salt or password throws before the native call, because Length and GetBytes run
        /// first.
        /// </summary>
        public static string HashPassword(string password, byte[] salt, uint iterations = 4, uint memoryCost = 262144, uint parallelism = 4, uint hashLen = 32)
        {
            byte[] pwd = Encoding.UTF8.GetBytes(password);          
            // The capacity, 1024, is passed as the size of the output buffer. The native code
            // writes a null-terminated encoded string into it.
            StringBuilder builder = new StringBuilder(1024);

            int ret = argon2id_hash_encoded(iterations, memoryCost, parallelism, pwd, (UIntPtr)pwd.Length, salt, (UIntPtr)salt.Length, (UIntPtr)hashLen, builder, (UIntPtr)builder.Capacity);

            if (ret != 0) throw new Argon2Exception((Argon2ExceptionType)ret);

            return builder.ToString();
        }

        /// <summary>
        /// Any nonzero code counts as failure, so when throwIfPasswordDoesntMatch is false a
        /// malformed encoded string also returns false rather than throwing.
        /// </summary>
        public static bool Verify(string encoded, string pwd, bool throwIfPasswordDoesntMatch = true)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(pwd);
            int ret = argon2id_verify(encoded, bytes, (UIntPtr)bytes.Length);
            if ((ret != 0) && throwIfPasswordDoesntMatch) throw new Argon2Exception((Argon2ExceptionType)ret);
            return (ret == 0); //0 is verification was a success
        }

        public static string GetErrorMessage(Argon2ExceptionType errorCode)
        {
            return Marshal.PtrToStringAnsi(argon2_error_message((int)errorCode));
        }

        /// <summary>
        /// For an input like "$argon2id$v=19$m=65536,t=3,p=4$salt$hash", RemoveEmptyEntries drops
        /// the empty piece before the leading '$'. That leaves parts[0]="argon2id" through
        /// parts[4], the hash text. Segments after the fifth are ignored.
        /// </summary>
        public static Argon2Parameters Parse(string argon2Hash)
        {
            if (string.IsNullOrEmpty(argon2Hash))
                throw new ArgumentException("Hash string cannot be null or empty");

            var result = new Argon2Parameters { OriginalString = argon2Hash };

            // Split by $ delimiter
            var parts = argon2Hash.Split(new[] { '$' }, StringSplitOptions.RemoveEmptyEntries);

            if (parts.Length < 5)
                throw new FormatException("Invalid Argon2 hash format");

            // Extract algorithm (argon2id, argon2i, argon2d)
            result.Algorithm = parts[0].ToLowerInvariant();
            // The algorithm name is lowercased first, so "Argon2ID" is accepted.
            if (!new[] { "argon2id", "argon2i", "argon2d" }.Contains(result.Algorithm))
                throw new FormatException($"Unsupported algorithm: {result.Algorithm}");

            // Extract version (v=19)
            if (parts[1].StartsWith("v="))
            {
                if (!int.TryParse(parts[1].Substring(2), out int version))
                    throw new FormatException($"Invalid version format: {parts[1]}");
                result.Version = version;
            }
            else
            {
                // A string without a "v=" segment is rejected here, because its parameter segment
                // lands in parts[1].
                throw new FormatException($"Expected version format 'v=19', got: {parts[1]}");
            }

            // Extract parameters (m=65536,t=3,p=4)
            var paramDict = ParseParameters(parts[2]);
            // The keys are looked up in lowercase, which matches the lowercasing in
            // ParseParameters, so "M=" is also found.
            result.MemoryCost = GetIntParam(paramDict, "m");
            result.TimeCost = GetIntParam(paramDict, "t");
            result.Parallelism = GetIntParam(paramDict, "p");

            // Decode salt and hash from base64
            result.Salt = DecodeBase64(parts[3]);
            result.Hash = DecodeBase64(parts[4]);

            return result;
        }

        /// <summary>
        /// Pairs without '=' are skipped silently. A repeated key keeps its last value, and
        /// splitting at most twice keeps any further '=' inside the value.
        /// </summary>
        private static Dictionary<string, string> ParseParameters(string paramString)
        {
            var dict = new Dictionary<string, string>();
            var pairs = paramString.Split(',');

            foreach (var pair in pairs)
            {
                var kv = pair.Split(new[] { '=' }, 2);
                if (kv.Length == 2)
                {
                    dict[kv[0].ToLowerInvariant()] = kv[1];
                }
            }

            return dict;
        }

        /// <summary>
        /// This throws FormatException both when the key is absent and when its value is not a
        /// valid int, for example "m=abc".
        /// </summary>
        private static int GetIntParam(Dictionary<string, string> dict, string key)
        {
            if (dict.TryGetValue(key, out string value) && int.TryParse(value, out int result))
                return result;

            throw new FormatException($"Missing or invalid parameter: {key}");
        }

        /// <summary>
        /// It maps URL-safe characters back to the standard ones and restores the padding that
        /// Argon2 omits.
        /// </summary>
        private static byte[] DecodeBase64(string base64)
        {
            // Argon2 uses base64 encoding without padding
            // Convert from base64 URL-safe if needed
            string standardBase64 = base64.Replace('-', '+').Replace('_', '/');

            // Add padding if necessary
            switch (standardBase64.Length % 4)
            {
                // For example, 16 bytes encode to 22 characters, and 22 % 4 = 2, so "==" brings
                // the length to 24. A remainder of 1 gets no padding, so Convert.FromBase64String
                // throws FormatException.
                case 2: standardBase64 += "=="; break;
                case 3: standardBase64 += "="; break;
            }

            return Convert.FromBase64String(standardBase64);
        }

        /// <summary>
        /// It hashes "hello" with a fresh random 16-byte salt and the default costs, then discards
        /// the result. Any failure, including a failure to load the library, surfaces as an
        /// exception.
        /// </summary>
        public static void Test()
        {
            byte[] salt = new byte[16];
            using (var rng = new RNGCryptoServiceProvider()) rng.GetBytes(salt);

            HashPassword("hello", salt);
        }
    }
}
