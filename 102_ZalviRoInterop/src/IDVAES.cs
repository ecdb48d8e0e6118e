/*
 * Declares the COM-visible contract for DVAES. DVAES forwards each member to its single
 * AESProvider field.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Interop
{
    /// <summary>
    /// Defines the AES encryption/decryption interface.
    /// </summary>
    [ComVisible(true)]
    public interface IDVAES
    {
        /// <summary>
        /// DVAES Base64-decodes both arguments first, so malformed Base64 throws FormatException.
        /// </summary>
        [ComVisible(true)]
        void InitializeKeyIV(String Key, String IV);
        [ComVisible(true)]
        void InitializePwdSalt(String Key, String IB);
        [ComVisible(true)]
        String Encrypt(String input);
        [ComVisible(true)]
        String Decrypt(String input);
    }
}
