/*
 * Creates a PKCE code verifier from 32 cryptographically random bytes, and a code challenge as the
 * SHA-256 of the verifier's UTF-8 text, both base64url-encoded.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace ZalviRo.OAuth2.Client.TokensManager
{
    public class PKCEHelper
    {
        public static string GenerateCodeVerifier()
        {
            using (var rng = new RNGCryptoServiceProvider())
            {
                byte[] bytes = new byte[32];
                rng.GetBytes(bytes);
                // 32 bytes give 44 base64 characters including one '='; dropping the padding
                // leaves 43, which is the shortest verifier PKCE allows.
                return Base64UrlEncode(bytes);
            }
        }

        public static string GenerateCodeChallenge(string codeVerifier)
        {
            using (var sha256 = SHA256.Create())
            {
                byte[] challengeBytes = sha256.ComputeHash(System.Text.Encoding.UTF8.GetBytes(codeVerifier));
                return Base64UrlEncode(challengeBytes);
            }
        }

        private static string Base64UrlEncode(byte[] input)
        {
            // Turns standard base64 into URL-safe form by replacing '+' with '-' and '/' with '_'
            // and removing the '=' padding.
            return Convert.ToBase64String(input).Replace("+", "-").Replace("/", "_").Replace("=", "");
        }
    }
}
