/*
 * COM-visible dual interface for a user name and a SecureString password, where SetPassword takes
 * a plain string and a wipe flag; disposable so the secret can be released.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace ZalviRo.MS.PowerBI.Api.Rest
{
    [ComVisible(true)]
    [Guid("AF1A594D-973B-49DF-9C25-081A7A9BBE54")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICredentialsProvider : IDisposable
    {
        string UserName { get; set; }
        SecureString Password { get; set; }
        void SetPassword(string pwd, bool wipePwd = true);
    }


}
