/*
 * Contracts for running code as another Windows user, most of them COM-visible dual interfaces. A
 * caller impersonates from a WindowsIdentity, from a user and password, from a user, domain and
 * password, or from a parameters object that carries credentials, logon type and impersonation
 * level. Each call returns an IImpersonatedUser that reports whether impersonation is active, can
 * revert it, and is disposable.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;

namespace ZalviRo.Core.Security.Principal
{
    public interface IImpersonateUserBase
    {
        IImpersonatedUser Impersonate(WindowsIdentity wi);
    }

    [ComVisible(true),
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    Guid("45151231-90EB-4E6E-AFE0-E5D57DCEB56F")]
    public interface IImpersonateUser : IImpersonateUserBase
    {
        IImpersonatedUser Impersonate(string user, string password);
        IImpersonatedUser Impersonate2(string user, string domain, string password);
        IImpersonatedUser ImpersonateEx(IImpersonateUserParameters parameters);
    }    

    [ComVisible(true),
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    Guid("11AADA3A-8965-4A5A-AC11-0FFAEE834D02")
    ]
    public interface IImpersonateUserParameters : IDisposable
    {
        // Properties
        
        string EncryptEncryptPasswordClass { get; set; }
        string EncryptedPassword { get; set; }
        string User { get; set; }
        /// <summary>
        /// Read-only here; the password is set through SetPassword, whose wipePwd flag is true by
        /// default, or through SecurePassword.
        /// </summary>
        string Password { get; }

        void SetPassword(string pwd, bool wipePwd = true);
        SecureString SecurePassword { get; set; }
        string Domain { get; set; }
        LogonType LogonType { get; set; }
        SecurityImpersonationLevel SecurityImpersonationLevel { get; set; }

        // Methods
        void SetLogonType(string s, bool throwOnInvalidOption = true);
        void SetSecurityImpersonationLevel(string s, bool throwOnInvalidOption = true);
        string ToString();
    }

    [ComVisible(true),
    InterfaceType(ComInterfaceType.InterfaceIsDual),
    Guid("24808A80-9DD4-4C13-A139-D70BABF1CE5F")]
    public interface IImpersonatedUser : IDisposable
    {
        bool IsImpersonated { get; }
        void RevertToSelf();
    }

    [ComVisible(true),
    Guid("2F4AEB87-F90A-4A89-A5FF-E44F883D3841")]
    public enum LogonType
    {
        /// <summary>
        /// Values match the Win32 LOGON32_LOGON_* constants taken by LogonUser, so a member can be
        /// cast to the native logon type unchanged.
        /// </summary>
        LOGON32_LOGON_INTERACTIVE = 2,
        LOGON32_LOGON_NETWORK = 3,
        LOGON32_LOGON_BATCH = 4,
        LOGON32_LOGON_SERVICE = 5,
        LOGON32_LOGON_NETWORK_CLEARTEXT = 8,
        LOGON32_LOGON_NEW_CREDENTIALS = 9,

        /// <summary>
        /// These aliases share values with the constants above, so Enum.ToString on such a value
        /// may return either name.
        /// </summary>
        Interactive = LOGON32_LOGON_INTERACTIVE,
        Network = LOGON32_LOGON_NETWORK,
        Batch = LOGON32_LOGON_BATCH,
        Service = LOGON32_LOGON_SERVICE,
        NetworkClearText = LOGON32_LOGON_NETWORK_CLEARTEXT,
        NewCredentials = LOGON32_LOGON_NEW_CREDENTIALS
    }

    [ComVisible(true),
    Guid("01FBDDD3-CD52-4348-A298-B9739BD384FB")
    ]
    public enum SecurityImpersonationLevel
    {
        /// <summary>
        /// Numbered 0 to 3 in the same order as the Win32 SECURITY_IMPERSONATION_LEVEL values.
        /// </summary>
        SecurityAnonymous,
        SecurityIdentification,
        SecurityImpersonation,
        SecurityDelegation
    }

    public enum ImpersonateUserParametersExceptionEnum
    {
        Zero = 0,
        Generic,
        FromStringNullOrEmptyString,
        InvalidXml
    }
}
