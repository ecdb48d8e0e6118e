/*
 * Holds connection state as a private 1024-byte array marshalled inline by value.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.M3.MI.Client.Infrastructure.Lawson.M3.MvxSock
{
    public struct SERVER_ID
    {
        [MarshalAsAttribute(UnmanagedType.ByValArray, SizeConst = 1024)]

        private byte[] cont;
    }
}
