using System;
using System.Runtime.InteropServices;
using ZalviRo.Security.Cryptography;

namespace ZalviRo.Interop
{
    /// <summary>
    /// This class provides COM wrappers for general-case AES encryption/decryption, which is
    /// available via our .NET Security class libraries.
    /// </summary>
    [ComVisible(true)]
    [Guid("C475A7A8-153A-4e66-8096-5B340832E316")]

    public class DVAES : IDVAES
    {
        /// <summary>
        /// The encryption/decryption object.
        /// </summary>
        private AESProvider m_AESProvider = new AESProvider();

        /// <summary>
        /// Initialize the encryption/decryption object with the supplied Key and IV.
        /// </summary>
        /// <param name="key">The Base64-encoded Key to use.</param>
        /// <param name="iv">The Base64-encoded IV to use.</param>
        [ComVisible(true)]
        public void InitializeKeyIV(String key, String iv)
        {
            // Both strings go through Convert.FromBase64String, so text that is not valid Base64
            // throws FormatException before the provider is touched.
            m_AESProvider.Initialize(Convert.FromBase64String(key), Convert.FromBase64String(iv));
        }

        /// <summary>
        /// Initialize the encryption/decryption object with the supplied X-SAID Derived Password and Salt.
        /// </summary>
        /// <param name="pwd">The Base64-encoded X-SAID Derived Password to use.</param>
        /// <param name="salt">The Salt to use.</param>
        [ComVisible(true)]
        public void InitializePwdSalt(String pwd, String salt)
        {
            // Unlike InitializeKeyIV, the password and salt go to the provider unchanged, with no
            // Base64 decoding here.
            m_AESProvider.Initialize(pwd, salt);
        }


        /// <summary>
        /// This method provides COM access to the AESProvider Encrypt method.
        /// </summary>
        /// <param name="input">The string to encrypt.</param>
        /// <returns>The encrypted string.</returns>
        [ComVisible(true)]
        public String Encrypt(String input)
        {
            // Every call goes to the single provider held by this instance, so it uses whichever
            // Initialize method ran most recently on that instance.
            return m_AESProvider.Encrypt(input);
        }
        /// <summary>
        /// This method provides COM access to the AESProvider Decrypt method.
        /// </summary>
        /// <param name="input">The string to decrypt.</param>
        /// <returns>The decrypted string.</returns>
        [ComVisible(true)]
        public String Decrypt(String input)
        {
            // Decrypting needs the same key material that was set for the matching Encrypt call.
            return m_AESProvider.Decrypt(input);
        }

        /// <summary>
        /// Decrypts what Encrypt2 gave with the password text2; text without its "ENC2 " prefix was
        /// not encrypted and comes back as it is (090's caller, as 024's copy of this class did).
        /// </summary>
        [ComVisible(true)]
        public String Decrypt2(String text1, String text2)
        {
            return m_AESProvider.Decrypt2(text1, text2) ?? new DVMisc().TrimTags(text1);
        }
    }
}
