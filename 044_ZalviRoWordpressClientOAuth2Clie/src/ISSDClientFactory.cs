using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Wordpress.Client.OAuth2Client.SSD
{
    [ComVisible(true)]
    [Guid(Guids.ISSDClientFactory)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISSDClientFactory
    {
        /// <summary>
        /// Creates an instance using default values.
        /// </summary>
        /// <param name="authorizationCodeProvider"></param>
        /// <returns></returns>
        ISSDClient CreateDefault(object authorizationCodeProvider = null);
        /// <summary>
        /// Creates an instance using the specified parameters.
        /// </summary>
        /// <param name="host"></param>
        /// <param name="clientId"></param>
        /// <param name="clientSecret"></param>
        /// <param name="scheme"></param>
        /// <param name="port"></param>
        /// <param name="authorizationCodeProvider"></param>
        /// <returns></returns>
        ISSDClient Create(string host, string clientId, string clientSecret, string scheme = "https", int port = 0, object authorizationCodeProvider = null);
        /// <summary>
        /// Returns a provider that always forces a login, typed object so COM clients can pass it
        /// back to the Create methods.
        /// </summary>
        object DefaultAuthorizationCodeProvider { get; }
    }

    static partial class Guids
    {
        public const string ISSDClientFactory = "A908D594-6B71-442E-9AF5-6A4E47EB57B1";
    }
}
