/*
 * Declares the impersonation contracts. A user is logged on from a name and password, a domain, a
 * parameter object or an existing WindowsIdentity, and an IImpersonatedUser handle is returned
 * that reports whether impersonation is active and can revert it. The parameter object carries the
 * password in plain, secure or encrypted form, together with the logon type and impersonation
 * level, each of which can also be set from a string.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Permissions;
using System.Security.Principal;
using ZalviRo.Core.Strings;
using Microsoft.Win32.SafeHandles;

namespace ZalviRo.Core.Security.Principal
{
    [ComVisible(true)]
    [Guid("45151231-90EB-4E6E-AFE0-E5D57DCEB56F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IImpersonateUser : IImpersonateUserBase
    {
        /// <summary>
        /// This overload has no domain argument; Impersonate2 takes one explicitly.
        /// </summary>
        IImpersonatedUser Impersonate(string user, string password);
        IImpersonatedUser Impersonate2(string user, string domain, string password);
        IImpersonatedUser ImpersonateEx(IImpersonateUserParameters parameters); 
    }

    // http://pinvoke.net/default.aspx/coredll.logonuserw
    // http://pinvoke.net/default.aspx/advapi32.logonuser
    [ComVisible(true)]
    [Guid("2F4AEB87-F90A-4A89-A5FF-E44F883D3841")]
    public enum LogonType
    {
        /// <summary>
        /// These values match the Win32 LogonUser LOGON32_LOGON_* constants, so a member can be
        /// passed as the int the native call expects. Values 6 and 7 are not defined here.
        /// </summary>
        LOGON32_LOGON_INTERACTIVE      = 2,
        LOGON32_LOGON_NETWORK          = 3,
        LOGON32_LOGON_BATCH            = 4,
        LOGON32_LOGON_SERVICE          = 5,
        LOGON32_LOGON_NETWORK_CLEARTEXT = 8,
        LOGON32_LOGON_NEW_CREDENTIALS  = 9,


        /// <summary>
        /// Each friendly name is an alias with the same number as its LOGON32 name, so Enum.Parse
        /// accepts either one. For value 2, ToString may return either name.
        /// </summary>
        Interactive = LOGON32_LOGON_INTERACTIVE,
        Network = LOGON32_LOGON_NETWORK,
        Batch = LOGON32_LOGON_BATCH,
        Service = LOGON32_LOGON_SERVICE,
        
        // http://stackoverflow.com/questions/21515528/what-is-the-difference-between-logon32-logon-network-cleartext-and-logon32-log
        NetworkClearText = LOGON32_LOGON_NETWORK_CLEARTEXT,
        NewCredentials = LOGON32_LOGON_NEW_CREDENTIALS,
    }

    // http://pinvoke.net/default.aspx/Enums/SECURITY_IMPERSONATION_LEVEL.html
    [ComVisible(true)]
    [Guid("01FBDDD3-CD52-4348-A298-B9739BD384FB")]
    public enum SecurityImpersonationLevel
    {
        /// <summary>
        /// Without explicit values these run from 0 to 3 in declaration order, which is the Win32
        /// SECURITY_IMPERSONATION_LEVEL ordering.
        /// </summary>
        SecurityAnonymous,
        SecurityIdentification,
        SecurityImpersonation,
        SecurityDelegation,
    }

    [ComVisible(true)]
    [Guid("24808A80-9DD4-4C13-A139-D70BABF1CE5F")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IImpersonatedUser : System.IDisposable
    {
        bool IsImpersonated { get; }

        void RevertToSelf();
    }

    [ComVisible(true)]
    [Guid("11AADA3A-8965-4A5A-AC11-0FFAEE834D02")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IImpersonateUserParameters : IDisposable
    {
        string EncryptEncryptPasswordClass { get; set; }

        string EncryptedPassword { get; set; }

        string User { get; set; }

        /// <summary>
        /// There is only a getter. The value is set through SetPassword, whose wipePwd defaults to
        /// true, unlike wipe in IEncryptDecryptPassword.Encrypt.
        /// </summary>
        string Password
        {
            get;
        }

        void SetPassword(string pwd, bool wipePwd = true);

        SecureString SecurePassword { get; set; }

        string Domain { get; set; }

        LogonType LogonType { get; set; }

        SecurityImpersonationLevel SecurityImpersonationLevel { get; set; }

        /// <summary>
        /// Both string setters throw on text they cannot accept unless throwOnInvalidOption is
        /// passed as false.
        /// </summary>
        void SetLogonType(string s, bool throwOnInvalidOption = true);
        void SetSecurityImpersonationLevel(string s, bool throwOnInvalidOption = true);
        /// <summary>
        /// Redeclaring ToString here adds it to the COM interface; a managed class satisfies it
        /// with its object method.
        /// </summary>
        string ToString();
    }
    /// <summary>
    /// Zero comes first, so default(ImpersonateUserParametersExceptionEnum) is Zero.
    /// </summary>
    public enum ImpersonateUserParametersExceptionEnum
    {
        Zero,
        Generic,
        FromStringNullOrEmptyString,
        InvalidXml
    }

    public interface IImpersonateUserBase
    {
        /// <summary>
        /// This overload starts from an identity the caller already holds, so it needs no user name
        /// or password.
        /// </summary>
        IImpersonatedUser Impersonate(WindowsIdentity wi);
    }
}
