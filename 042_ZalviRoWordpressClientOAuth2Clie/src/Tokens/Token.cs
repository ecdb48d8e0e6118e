/*
 * Token as the stores keep it: an AccessTokenResult that can test its own expiry, compare itself
 * by JSON, and round-trip through JSON whose two token strings are encrypted with
 * EncryptDecryptPassword.
 */
using System;
using ZalviRo.Core.Security.Principal;
using ZalviRo.Wordpress.Client.OAuth2Client.Messages;
using Newtonsoft.Json;

namespace ZalviRo.Wordpress.Client.OAuth2Client.Tokens
{
    public class Token : AccessTokenResult, IToken, IEquatable<IToken>, ITokenInternal
    {
        public static Token FromAccessTokenResult(AccessTokenResult data)
        {
            return data.Clone<Token>();
        }

        /// <summary>
        /// Expiry is TimeUTC plus expires_in minus the margin. With expires_in 3600 and the default
        /// margin of 300, the method returns true once more than 3300 seconds have passed since
        /// TimeUTC.
        /// </summary>
        public bool HasExpired(int preExpireInSeconds = 300)
        {
            var now = DateTime.UtcNow;
            var expiresUTC = TimeUTC.AddSeconds(expires_in - preExpireInSeconds);
            if (expiresUTC < now)
                return true;
            return false;
        }

        public string ToJson()
        {
            return ToJson(Formatting.Indented);
        }

        public string ToEncryptedJson()
        {
            // Working on a clone keeps the ciphertext from replacing this token's own secrets. The
            // encrypted strings go in through the clone's setters and come out through ToJson.
            var encrypted = Clone() as AccessTokenResult;
            var crypt = new EncryptDecryptPassword();
            encrypted.access_token = crypt.Encrypt(encrypted.AccessToken);
            encrypted.refresh_token = crypt.Encrypt(encrypted.RefreshToken);
            return encrypted.ToJson(Formatting.None);
        }

        /// <inheritdoc />
        public virtual bool Equals(IToken other)
        {
            if (other == null)
                return false;
            return ToJson() == other.ToJson();
        }

        public static Token FromEncryptedJson(string s)
        {
            // Right after deserializing, access_token and refresh_token hold ciphertext. The
            // decrypted SecureStrings are put back before the result is cloned into a Token.
            AccessTokenResult tokenResult = JsonConvert.DeserializeObject<AccessTokenResult>(s);
            var crypt = new EncryptDecryptPassword();
            tokenResult.AccessToken = crypt.Decrypt(tokenResult.access_token);
            tokenResult.RefreshToken = crypt.Decrypt(tokenResult.refresh_token);
            return Token.FromAccessTokenResult(tokenResult);
        }
    }
}
