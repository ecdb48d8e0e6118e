/*
 * Flags for FromString. Zero neither throws on invalid JSON nor accepts null, and Default combines
 * both bits into 3.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Wordpress.Client.OAuth2Client.SSD
{
    [ComVisible(true)]
    [Guid(Guids.FromStringFlags)]
    [Flags]
    public enum FromStringFlags
    {
        Zero = 0,
        Default = ThrowOnInvalidJson | AllowNullJsonString,
        ThrowOnInvalidJson = 1,
        AllowNullJsonString = 2
    }

    static partial class Guids
    {
        public const string FromStringFlags = "11B0D60C-0399-404E-9718-ECF6A64E488C";
    }
}
