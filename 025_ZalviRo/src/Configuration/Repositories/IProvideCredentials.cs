/*
 * Exposes a user id and its password as plain strings through a dual COM interface, which both
 * early-bound and late-bound clients can call.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Configuration.Repositories
{

    [ComVisible(true)]
    [Guid("921AF3A3-91BD-457B-9AB9-DE94EE509B45")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IProvideCredentials
    {
        string GetUserId();
        string GetPassword();
    } // interface IProvideCredentials
} // namespace ZalviRo.Configuration.Repositories
