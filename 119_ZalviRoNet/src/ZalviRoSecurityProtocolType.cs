/*
 * Mirrors the numeric flag values of System.Net.SecurityProtocolType, so a value can be cast
 * between the two enums without conversion.
 */
namespace ZalviRo.Net
{
    public enum ZalviRoSecurityProtocolType
    {
        SystemDefault =  0,
        Ssl3          = 48,    // System.Net.SecurityProtocolType.Ssl3
        Tls           = 0xC0,  // System.Net.SecurityProtocolType.Tls
        Tls11         = 0x300, // System.Net.SecurityProtocolType.Tls11
        Tls12         = 0xC00, // System.Net.SecurityProtocolType.Tls12
        Tls13         = 0x3000 // System.Net.SecurityProtocolType.Tls13
    }
}
