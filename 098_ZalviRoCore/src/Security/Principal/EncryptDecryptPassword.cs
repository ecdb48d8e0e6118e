/*
 * Turns passwords into Base64 text protected by the Windows Data Protection API through
 * ProtectedData, and turns that text back into plaintext. Most instance methods pass the object's
 * scope, Extra and AdditionalEntropy to StaticEncrypt or StaticDecrypt, so the static forms work
 * without an instance. The SecureString Encrypt overload calls Protect itself. These paths pick
 * entropy the same way: Extra as UTF-8 if set, else AdditionalEntropy, else a built-in default,
 * and Unprotect succeeds only with the same entropy and scope used by Protect. The EncryptTo and
 * DecryptFrom methods take entropy explicitly and have no fallback.
 */
using System;
using System.Security.Cryptography;
using System.Security;
using ZalviRo.Core.Strings;
using System.Text;
using System.Reflection;

namespace ZalviRo.Core.Security.Principal
{

    /// <summary>
    /// Encrypt/decrypt passwords.
    /// </summary>
    /// <remarks>
    /// <para>By default the encrypted password is the same for different users on the same machine.</para>
    /// <para>In order to create passwords that can only be decrypted by user who encrypted it, or only on the machine where it was encrypted, or both, specify one of the following constructors parameters:</para>
    /// <list type="bullet">
    /// <item>
    /// <description><see cref="DataProtectionScope.LocalMachine" /></description>
    /// </item>
    /// <item>
    /// <description><see cref="DataProtectionScope.CurrentUser" /></description>
    /// </item>
    /// </list>
    /// </remarks>
    public class EncryptDecryptPassword : IEncryptDecryptPassword, IEncryptDecryptPassword2
    {

        /// <summary>
        /// Scope passed to Protect and Unprotect. It is LocalMachine unless the constructor or
        /// SetDataProtectionScope sets it, and a value must be decrypted under the scope it was
        /// encrypted with.
        /// </summary>
        private DataProtectionScope _dataProtectionScope;


        // if extra protection is not provided, use this by default (placeholder value)
        private static byte[] s_defaultAditionalEntropy = new byte[] { 0, 0, 0, 0, 0 };

        /// <summary>
        /// Raw entropy bytes, consulted only while Extra is null; leaving this null selects the
        /// built-in default.
        /// </summary>
        public byte[] AdditionalEntropy { get; set; }

        public EncryptDecryptPassword()
            : this(DataProtectionScope.LocalMachine)
        {
        }

        public EncryptDecryptPassword(DataProtectionScope dataProtectionScope)
        {
            _dataProtectionScope = dataProtectionScope;
        }

        /// <summary>
        /// Later Encrypt and Decrypt calls on this instance use the new scope, so values encrypted
        /// under the old scope may stop decrypting.
        /// </summary>
        public void SetDataProtectionScope(DataProtectionScope scope)
        {
            _dataProtectionScope = scope;
        }

        /// <summary>
        /// Copies the SecureString into a temporary string and its UTF-8 bytes. The finally block
        /// wipes the string and zeroes the bytes whether Protect succeeds or throws.
        /// </summary>
        public string Encrypt(SecureString password)
        {
            string clearText = null;
            byte[] clearTextBytes = null;
            try
            {
                clearText = password.ToNonSecureString();
                clearTextBytes = Encoding.UTF8.GetBytes(clearText);
                // Entropy precedence is Extra, then AdditionalEntropy, then the default. For
                // example, Extra = "abc" gives the bytes 97 98 99 even if AdditionalEntropy is
                // also set.
                byte[] additionalEntropy = Extra == null ?
                    AdditionalEntropy == null ? s_defaultAditionalEntropy : AdditionalEntropy :
                    Encoding.UTF8.GetBytes(Extra);
                // Only the plaintext buffers are cleared afterwards; the protected bytes are
                // returned as Base64.
                byte[] encryptedTextBytes = ProtectedData.Protect(clearTextBytes, additionalEntropy, _dataProtectionScope);
                return Convert.ToBase64String(encryptedTextBytes);
            }
            finally
            {
                if (clearText != null)
                    clearText.Wipe();
                if (clearTextBytes != null)
                {
                    // Zero the bytes array
                    for (int i = 0; i < clearTextBytes.Length; i++)
                        clearTextBytes[i] = 0;
                }
            }
        }

        /// <summary>
        /// Uses this instance's scope, Extra and AdditionalEntropy, so Decrypt on an identically
        /// configured instance reverses it.
        /// </summary>
        public string Encrypt(string password, bool wipe = false)
        {
            return StaticEncrypt(password, wipe, _dataProtectionScope, Extra, AdditionalEntropy);
        }

        /// <summary>
        /// Overload without entropy bytes, so entropy comes from extra or, if that is null, the
        /// default.
        /// </summary>
        public static string StaticEncrypt(string password, bool wipe = false, 
            DataProtectionScope dataProtectionScope = DataProtectionScope.LocalMachine, 
            string extra = null)
        {
            return StaticEncrypt(password, wipe, dataProtectionScope, extra, null);
        }


        /// <summary>
        /// With wipe true, the caller's string is wiped only after encryption succeeds. If Protect
        /// throws, the string is left as it was.
        /// </summary>
        public static string StaticEncrypt(string password, bool wipe = false, 
            DataProtectionScope dataProtectionScope = DataProtectionScope.LocalMachine, 
            string extra = null, byte[] additionalEntropy = null)
        {
            byte[] clearTextBytes = null;
            try
            {
                // Encoding.UTF8.GetBytes throws ArgumentNullException for a null password, before
                // any buffer exists to zero.
                clearTextBytes = Encoding.UTF8.GetBytes(password);

                // Same precedence as the instance overload: extra as UTF-8 wins over
                // additionalEntropy, which wins over the default.
                byte[] additionalEntropyBytes = extra == null ?
                    additionalEntropy == null ? s_defaultAditionalEntropy : additionalEntropy :
                    Encoding.UTF8.GetBytes(extra);

                byte[] encryptedTextBytes = ProtectedData.Protect(clearTextBytes, 
                    additionalEntropyBytes, dataProtectionScope);

                string encryptedPassword = Convert.ToBase64String(encryptedTextBytes);

                if (wipe)
                    password.Wipe();

                return encryptedPassword;
            }
            finally
            {
                // Runs on success and on failure, so the UTF-8 copy of the password never outlives
                // the call.
                if (clearTextBytes != null)
                {
                    // Zero the bytes array
                    for (int i = 0; i < clearTextBytes.Length; i++)
                        clearTextBytes[i] = 0;
                }
            }
        }

        /// <summary>
        /// Uses the same scope and entropy selection as Encrypt(string), so values produced by this
        /// instance decrypt here unchanged.
        /// </summary>
        public SecureString Decrypt(string encrypted)
        {
            return StaticDecrypt(encrypted, _dataProtectionScope, Extra, AdditionalEntropy);
        }

        /// <summary>
        /// Reverses StaticEncrypt: Base64 decode, Unprotect with the same entropy precedence, UTF-8
        /// decode, then copy into a SecureString. Malformed Base64 throws FormatException, and a
        /// mismatched scope or entropy makes Unprotect throw CryptographicException.
        /// </summary>
        public static SecureString StaticDecrypt(string encrypted, DataProtectionScope dataProtectionScope = DataProtectionScope.LocalMachine, 
            string extra = null, byte[] additionalEntropy = null)
        {
    
            string clearText = null;
            byte[] bytes = null;

            try
            {
                bytes = Convert.FromBase64String(encrypted);
                byte[] additionalEntropyBytes = extra == null ?
                    additionalEntropy == null ? s_defaultAditionalEntropy : additionalEntropy :
                    Encoding.UTF8.GetBytes(extra);


                // bytes is reassigned to the plaintext, so the finally block zeroes the decrypted
                // bytes; the decoded ciphertext array is simply dropped.
                bytes = ProtectedData.Unprotect(bytes, additionalEntropyBytes, dataProtectionScope);
                clearText = System.Text.Encoding.UTF8.GetString(bytes);
                return clearText.ToSecureString(true);
            }
            finally
            {
                // The intermediate plaintext string is wiped even when ToSecureString or an
                // earlier step throws.
                if (clearText != null)
                    clearText.Wipe();

                if (bytes != null)
                {
                    // Zero the bytes array
                    for (int i = 0; i < bytes.Length; i++)
                        bytes[i] = 0;
                }
            }
        }


        /// <summary>
        /// ImpersonateUserParameters pairs this with GetAssembly to record the class name and
        /// assembly path it uses to recreate the encryptor.
        /// </summary>
        public Type GetType()
        {
            return base.GetType();
        }

        /// <summary>
        /// GetExecutingAssembly returns the assembly holding this method, which is the assembly
        /// that contains this class.
        /// </summary>
        public Assembly GetAssembly()
        {
            return Assembly.GetExecutingAssembly();
        }

        /// <summary>
        /// Text used as additional entropy. When set, it takes precedence over <see cref="AdditionalEntropy"/>
        /// </summary>
        public string Extra { get; set; }


        /// <summary>
        /// Takes entropy directly, with no Extra or default fallback, and zeroes none of its
        /// buffers. Decrypting needs the same additionalEntropy and scope.
        /// </summary>
        public byte[] EncryptToBytes(string clearText, byte[] additionalEntropy, DataProtectionScope dataProtectionScope = DataProtectionScope.LocalMachine)
        {
            return ProtectedData.Protect(System.Text.Encoding.UTF8.GetBytes(clearText), additionalEntropy, dataProtectionScope);
        }

        public string EncryptToBase64(string clearText, byte[] additionalEntropy, DataProtectionScope dataProtectionScope = DataProtectionScope.LocalMachine)
        {
            // Base64 wrapper over EncryptToBytes; DecryptFromBase64 is its inverse.
            return Convert.ToBase64String(EncryptToBytes(clearText, additionalEntropy, dataProtectionScope));
        }

        public string DecryptFromBytes(byte[] encryptedText, byte[] additionalEntropy, DataProtectionScope dataProtectionScope = DataProtectionScope.LocalMachine)
        {
            // Unprotect throws CryptographicException if the entropy or scope differs from the
            // ones used to encrypt.
            byte[] bytes = ProtectedData.Unprotect(encryptedText, additionalEntropy, dataProtectionScope);
            return System.Text.Encoding.UTF8.GetString(bytes);
        }

        public string DecryptFromBase64(string base64, byte[] additionalEntropy, DataProtectionScope dataProtectionScope = DataProtectionScope.LocalMachine)
        {
            // FormatException is thrown here for text that is not valid Base64, before any
            // decryption is attempted.
            byte[] bytes = Convert.FromBase64String(base64);
            return DecryptFromBytes(bytes, additionalEntropy, dataProtectionScope);
        }

    }
}
