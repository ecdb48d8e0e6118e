/*
 * Exposes a user id as a plain string and the password as a SecureString, through a dual COM
 * interface callable early-bound or late-bound.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ZalviRo.Configuration.Repositories
{
    [ComVisible(true)]
    [Guid("0BE5B736-BBD3-443C-879F-1167F6756BC0")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IProvideSecureCredentials
    {
        string GetUserId();
        SecureString GetPassword();
    }
} // namespace ZalviRo.Configuration.Repositories
