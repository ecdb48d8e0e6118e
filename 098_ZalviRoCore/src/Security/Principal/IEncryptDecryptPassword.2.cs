/*
 * Declares two password-protection contracts. The managed one encrypts a plain or SecureString
 * password to a string and decrypts it back into a SecureString, using a DataProtectionScope that
 * is set ahead of time. The COM-visible dual one takes the clear text, caller-supplied entropy and
 * a scope on every call, and returns raw bytes or Base64 text.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using ZalviRo.Core.Strings;
using Microsoft.Win32;

namespace ZalviRo.Core.Security.Principal
{
    public interface IEncryptDecryptPassword
    {
        /// <summary>
        /// The Encrypt and Decrypt members take no scope, so the value set here has to be kept as
        /// state and used by later calls.
        /// </summary>
        void SetDataProtectionScope(DataProtectionScope scope);

        string Encrypt(SecureString password);

        /// <summary>
        /// This overload has a wipe flag that defaults to false; the SecureString overload has no
        /// such flag.
        /// </summary>
        string Encrypt(string password, bool wipe = false);

        // ReSharper disable once UnusedMemberInSuper.Global
        SecureString Decrypt(string encrypted);

        /// <summary>
        /// A class gets this member from its inherited object.GetType, so it need not write one.
        /// </summary>
        Type GetType();

        Assembly GetAssembly();

        string Extra { get; set;  }
    }

    [ComVisible(true)]
    [Guid("081CE5B9-D3EC-4965-A811-8B996B18739B")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IEncryptDecryptPassword2
    {
        /// <summary>
        /// Every method defaults the scope to LocalMachine, and entropy crosses COM as a SAFEARRAY
        /// of unsigned bytes.
        /// </summary>
        byte[] EncryptToBytes([MarshalAs(UnmanagedType.LPWStr)] string clearText, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] additionalEntropy, DataProtectionScope dataProtectionScope = DataProtectionScope.LocalMachine);

        string EncryptToBase64([MarshalAs(UnmanagedType.LPWStr)] string clearText, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] additionalEntropy, DataProtectionScope dataProtectionScope = DataProtectionScope.LocalMachine);

        [return: MarshalAs(UnmanagedType.BStr)]
        string DecryptFromBytes([MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] encryptedText, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] additionalEntropy, DataProtectionScope dataProtectionScope = DataProtectionScope.LocalMachine);

        /// <summary>
        /// Encrypted Base64 input comes in as a BSTR, while the clear text in the encrypt methods
        /// comes in as LPWStr.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        string DecryptFromBase64([MarshalAs(UnmanagedType.BStr)] string encryptedText, [MarshalAs(UnmanagedType.SafeArray, SafeArraySubType = VarEnum.VT_UI1)] byte[] additionalEntropy, DataProtectionScope dataProtectionScope = DataProtectionScope.LocalMachine);
    }
}
