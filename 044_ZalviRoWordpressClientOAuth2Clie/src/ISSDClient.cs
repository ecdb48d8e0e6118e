using System;
using System.Runtime.InteropServices;

namespace ZalviRo.Wordpress.Client.OAuth2Client.SSD
{
    [ComVisible(true)]
    [Guid(Guids.ISSDClient)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISSDClient
    {
        /// <summary>
        /// Returns the information of the given subscription.
        /// </summary>
        /// <param name="subscriptionId"></param>
        /// <returns></returns>
        IJsonHlp GetSusbscriptionInfo(string subscriptionId);
        /// <summary>
        /// Returns the information of the current user, with some properties renamed.
        /// </summary>
        /// <returns></returns>
        IJsonHlp Me();
        /// <summary>
        /// Returns the ZalviRo* prefixed endpoint response for Me().
        /// </summary>
        /// <returns></returns>
        IJsonHlp ZalviRoMe();
        /// <summary>
        /// Returns null when no token is held; otherwise the token as JSON.
        /// </summary>
        IJsonHlp GetCurrentToken();
        /// <summary>
        /// Clears both the token in memory and its stored copy.
        /// </summary>
        void ClearTokens();
        /// <summary>
        /// Clears the tokens, signs in again and returns the new token as JSON.
        /// </summary>
        IJsonHlp GenerateNewTokens();
    }

    static partial class Guids
    {
        public const string ISSDClient = "73539520-0293-4086-BCE6-9BDE6AB91DED";
    }
}
