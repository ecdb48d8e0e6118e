/*
 * Flags enum naming the services a scope request can cover; None and Zero both equal 0.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.OAuth2.Client.Common
{
    [ComVisible(true)]
    [Guid("1857FD96-25E2-400F-8FE9-60653EC474F2")]
    [Flags]
    public enum FacilityType
    {
        None = Zero,
        Zero = 0,
        Mail = 1,
        Drive = 2
    }
}
