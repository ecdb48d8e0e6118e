/*
 * Declares the COM-callable dual interface for native-app authorization: loading a config from a
 * file, optionally as protected data with a password; looking up scopes and mail server per
 * provider and facility; loading saved token data; and authorizing or refreshing a token from a
 * config.
 */
using System.Runtime.InteropServices;

namespace ZalviRo.OAuth2.Client.Common
{
    [ComVisible(true)]
    [Guid("5AC1BFE8-077F-48CA-AB6C-1C5A74D9586D")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAuthorizeNativeAppCOM
    {
        ITokenData AuthorizeOrRefreshTokenIfNeededNativeApp(IAuthorizeNativeAppConfig config);

        object LoadConfigCOM(string filePath, bool useProtectedData = true,
            bool localMachine = true, string password = null);

        string GetMailScopes(OAuth2ProviderType oauth2ProviderType);
        string GetMailServer(OAuth2ProviderType oauth2ProviderType);

        ITokenData LoadTokenData(string filePath,
            byte[] additionalEntropy,
            bool encryptForLocalMachine = false,
            int maxTries = 5,
            bool throwOnError = false);

        string GetScopes(OAuth2ProviderType oauth2ProviderType, FacilityType facilityType);
    }
}
