/*
 * Password protection contracts built on DataProtectionScope. IEncryptDecryptPassword turns a
 * SecureString or plain string into an encrypted string and decrypts back into a SecureString,
 * with an optional wipe of the plain input. IEncryptDecryptPassword2 is a COM-callable dual
 * interface working on bytes or Base64 text with extra entropy.
 */
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;

namespace ZalviRo.Core.Security.Principal
{
    public interface IEncryptDecryptPassword
    {
        void SetDataProtectionScope(DataProtectionScope scope);
        string Encrypt(SecureString password);
        string Encrypt(string password, bool wipe = false);
        SecureString Decrypt(string encrypted);

        /// <summary>
        /// Any class's inherited object.GetType already satisfies this member.
        /// </summary>
        System.Type GetType();

        Assembly GetAssembly();

        string Extra { get; set; }
    }

    [ComVisible(true),
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    Guid("081CE5B9-D3EC-4965-A811-8B996B18739B")]
    public interface IEncryptDecryptPassword2
    {
        /// <summary>
        /// The scope defaults to LocalMachine when omitted.
        /// </summary>
        byte[] EncryptToBytes(string clearText, byte[] additionalEntropy, DataProtectionScope dataProtectionScope = DataProtectionScope.LocalMachine);
        string EncryptToBase64(string clearText, byte[] additionalEntropy, DataProtectionScope dataProtectionScope = DataProtectionScope.LocalMachine);
        string DecryptFromBytes(byte[] encryptedText, byte[] additionalEntropy, DataProtectionScope dataProtectionScope = DataProtectionScope.LocalMachine);
        string DecryptFromBase64(string encryptedText, byte[] additionalEntropy, DataProtectionScope dataProtectionScope = DataProtectionScope.LocalMachine);
    }


}
