/*
 * Declares token data as seen from COM and from .NET. The COM interface holds the provider,
 * tokens, scopes, expiry and client settings, can read the user from a token, serialize itself to
 * JSON, save itself encrypted to a file, refresh through a token manager and report whether it has
 * expired. The .NET interface adds cloning, the expiry as a DateTimeOffset and the time left
 * before expiry. TokenManager and ForceRefresh are marked JsonIgnore.
 */
using System;
using System.Runtime.InteropServices;

using ZalviRo.Core.Security.Principal;

namespace ZalviRo.OAuth2.Client.Common
{
    public interface ITokenData : ITokenDataCOM, ICloneable
    {
        DateTimeOffset ExpirationTimeOffset { get; set; }

        TimeSpan TimeLeftBeforeExpiration { get; }
    }

    [ComVisible(true)]
    [Guid("3CAA3227-52C0-4518-BE74-CF60C89A157D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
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

        void SaveTokenData(string filePath,
            byte[] additionalEntropy,
            bool encryptForLocalMachine = false,
            int maxTries = 5,
            bool throwOnError = true);

        [global::Newtonsoft.Json.JsonIgnore]
        ITokenManager TokenManager { get; set; }

        [global::Newtonsoft.Json.JsonIgnore]
        bool ForceRefresh { get; set; }

        ITokenDataCOM Refresh(ITokenDataCOM tokenData);

        bool IsExpired();
    }
}
