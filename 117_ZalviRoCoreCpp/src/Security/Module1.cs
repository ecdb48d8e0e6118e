using System;
using System.Security.Principal;
using ZalviRo.Core.Cpp.Security;

/// <summary>
/// The module functions that SecurityHelper calls, in managed code.
/// </summary>
internal partial class Module1
{
    /// <summary>
    /// The pseudo handle that stands for the calling thread.
    /// </summary>
    internal static IntPtr GetCurrentThread()
    {
        return new IntPtr(-2);
    }

    /// <summary>
    /// The level of the token the thread runs under: a thread without a token of its own runs
    /// under the process token, which impersonates nobody.
    /// </summary>
    internal static _SECURITY_IMPERSONATION_LEVEL impl_IsCurrentThreadImpersonated(IntPtr thread)
    {
        TokenImpersonationLevel level;
        try
        {
            using (WindowsIdentity identity = WindowsIdentity.GetCurrent())
            {
                level = identity.ImpersonationLevel;
            }
        }
        catch (NotImplementedException)
        {
            // Mono has no Windows tokens, so no thread runs under another user there.
            level = TokenImpersonationLevel.None;
        }
        switch (level)
        {
            case TokenImpersonationLevel.Identification:
                return _SECURITY_IMPERSONATION_LEVEL.SecurityIdentification;
            case TokenImpersonationLevel.Impersonation:
                return _SECURITY_IMPERSONATION_LEVEL.SecurityImpersonation;
            case TokenImpersonationLevel.Delegation:
                return _SECURITY_IMPERSONATION_LEVEL.SecurityDelegation;
            default:
                return _SECURITY_IMPERSONATION_LEVEL.SecurityAnonymous;
        }
    }
}

namespace ZalviRo.Core.Cpp.Security
{
    internal enum _SECURITY_IMPERSONATION_LEVEL
    {
        SecurityAnonymous,
        SecurityIdentification,
        SecurityImpersonation,
        SecurityDelegation
    }
}
