/*
 * Resolves a host name through DNS and returns the text form of its first IPv4 address, throwing
 * when the lookup lists none.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;


namespace ZalviRo.dordelix.Network
{
    public static class Helpers
    {
        public static string GetFirstIPV4Address(string host)
        {
            IPAddress o = Dns.GetHostByName(host).AddressList
                .Where(data => data.AddressFamily == AddressFamily.InterNetwork)
                .FirstOrDefault();

            // FirstOrDefault yields null when no InterNetwork address is in the list, which leads
            // to the exception below.
            if (o != null)
                return o.ToString();
            else
                throw new System.Exception("Can't get IP V4 Address for [" + host + "]");

        }

    }
}
