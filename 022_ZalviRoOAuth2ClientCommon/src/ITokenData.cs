/*
 * Describes one OAuth2 token set: the access, OpenID and refresh tokens, the scopes, the expiry,
 * and the client details used to refresh it. It also has members to read the user, serialize, save
 * and refresh. The .NET interface adds DateTimeOffset and TimeSpan members and cloning on top of
 * the COM-visible dual interface.
 */
using System;
using System.Runtime.InteropServices;

namespace ZalviRo.OAuth2.Client.Common
{
    public interface ITokenData : ITokenDataCOM, ICloneable
    {
        DateTimeOffset ExpirationTimeOffset { get; set; }
        TimeSpan TimeLeftBeforeExpiration { get; }
    }
    [ComVisible(true), Guid("6A771B5A-62D5-4E07-9C49-38D6639C07CC")]
    public enum OAuth2ProviderType
    {
        /// <summary>
        /// None and Unknown share 0, so a lookup keyed by None also matches Unknown.
        /// </summary>
        None = 0,
        Unknown = 0,
        Azure = 1,
        Google = 2
    }

    [ComVisible(true), Guid("3CAA3227-52C0-4518-BE74-CF60C89A157D"),
     InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ITokenDataCOM
    {
        OAuth2ProviderType OAuth2ProviderType { get; set; }
        string AccessToken { get; set; }
        string OpenIdToken { get; set; }
        string Scopes { get; set; }
        DateTime ExpirationTime { get; set; }
        DateTime ExpirationLocalTime { get; }
        string RefreshToken { get; set; }
        string TenantId { get; set; }
        string ClientId { get; set; }
        string ClientSecret { get; set; }
        string TokenEndpoint { get; set; }
        string GetUserFromToken(bool throwOnError = true, bool tryUniqueNameIfUPNNotPresent = true);
        string ToJson(bool indented = false);
        void SaveTokenData(string filePath, byte[] additionalEntropy, bool encryptForLocalMachine = false, int maxTries = 5,
            bool throwOnError = true);
        /// <summary>
        /// TokenManager and ForceRefresh are marked for Newtonsoft to skip, so they are not part of
        /// the serialized token.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore]
        ITokenManager TokenManager { get; set; }
        [global::Newtonsoft.Json.JsonIgnore]
        bool ForceRefresh { get; set; }
        ITokenDataCOM Refresh(ITokenDataCOM tokenData);

        bool IsExpired();
    }
}
