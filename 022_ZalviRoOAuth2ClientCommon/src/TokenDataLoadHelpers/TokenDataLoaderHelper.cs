/*
 * Derives entropy bytes by hashing a token password with Argon2 and a salt read from a JSON salt
 * file. The provider overload first asks for the password of the token-data file paired with the
 * salt file, then calls the string overload.
 */
using ZalviRo.Argon2;
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace ZalviRo.OAuth2.Client.Common.TokenDataLoadHelpers
{
    [ComVisible(true), Guid("342C0162-6C66-4CB9-9952-4088CA78FEB4")]
    public class TokenDataLoaderHelper : ITokenDataLoaderHelper, ITokenDataLoaderHelperCOM
    {
        public byte[] GetAdditionalEntropy(string saltFilePath, ITokenDataPasswordProvider tokenDataPasswordProvider)
        {
            // A null provider gives a null password, so the result is null.
            string tokenDataPassword =
                tokenDataPasswordProvider?.GetPassword(Common.GetTokenDataFilePathFromSaltFilePath(saltFilePath));
            return GetAdditionalEntropy(saltFilePath, tokenDataPassword);
        }
        public byte[] GetAdditionalEntropy(string saltFilePath, string tokenPassword)
        {
            var result = default(byte[]);
            
            // A blank password reads no file and leaves the result null.
            if (!string.IsNullOrWhiteSpace(tokenPassword))
            {
                var saltFileLines = File.ReadAllLines(saltFilePath);
                dynamic json = global::Newtonsoft.Json.JsonConvert.DeserializeObject(string.Join($"{Environment.NewLine}", saltFileLines));
                // The file must hold a base64 "salt" property; a missing file, a missing property
                // or bad base64 throws.
                byte[] salt = Convert.FromBase64String(json["salt"].Value);
                // The hash parameters are fixed, so the same password and salt give the same
                // bytes. Only the raw hash is returned, not the encoded string.
                result = Argon2Parameters.Parse(Wrapper.HashPassword(tokenPassword, salt, 4u, 262144u, 4u, 32u)).Hash;
            }
            
            return result;

        }
    }
}
