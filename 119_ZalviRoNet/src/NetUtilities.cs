using System;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;

namespace ZalviRo.Net
{
    /// See [Configure SSL/TLS Security in the .NET Framework](https://docs.microsoft.com/en-us/dotnet/framework/network-programming/tls)

    public class NetUtilities
    {
        public static void IgnoreInvalidCertificates() {
            // See https://stackoverflow.com/a/46958
            ServicePointManager.ServerCertificateValidationCallback += 
                (sender, cert, chain, sslPolicyErrors) => true;
        }

        /// <summary>
        /// See https://stackoverflow.com/a/3040439
        /// determine whether an IP adress belongs to a public or private network
        /// </summary>
        /// <param name="ipString"></param>
        /// <returns> 
        /// true: is internet address
        /// null: unable to determine (IPv6)
        /// false: is NOT an internet address -OR- ip parse failed
        /// </returns>
        public static bool? IsInternetAddress(string ipString) { 
            // Returns true for a public IPv4 address, false for a reserved range or unparseable
            // text, and null for an IPv6 address outside the ranges checked here.
            IPAddress ipAddr;
            if (IPAddress.TryParse(ipString, out ipAddr)) {
                if (ipAddr.AddressFamily == AddressFamily.InterNetwork){ 
                    var ip = ipAddr.GetAddressBytes();
                    // Packs the four octets big-endian into one number so each private range
                    // becomes a prefix test on its high bits.
                    UInt32 ipInt = (UInt32)(ip[0] << 24) | (UInt32)(ip[1] << 16) | (UInt32)(ip[2] << 8) | ip[3]; 
                    if ((ipInt >> 24) == 127)                   return false; // LocalHost
                    if ((ipInt >> 24) == 10)                    return false; // Class A private network
                    if ((ipInt >> 20) == 2753)                  return false; // Class B private network
                    if ((ipInt >> 16) == 49320)                 return false; // Class C private network
                    return true;
                }
                if (ipAddr.AddressFamily == AddressFamily.InterNetworkV6) {
                    var addressBytes = ipAddr.GetAddressBytes();
                    if (ipAddr.IsIPv6LinkLocal || ipAddr.IsIPv6SiteLocal || ipAddr.IsIPv6Multicast || IPAddress.IsLoopback(ipAddr))
                        return false;
                    // First byte 0xfc or 0xfd marks fc00::/7. Anything else still unclassified is
                    // reported as undetermined.
                    if ((addressBytes[0] != 0xfc) && addressBytes[0] != 0xfd) // not a unique local address
                        return null;
                    return false; // Unique local addresses
                }
            }
            return false;
        }
    }
}
