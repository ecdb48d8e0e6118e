/*
 * Declares the .NET-side interfaces for authorizing a native app and for its configuration, each
 * extending a COM-visible dual interface. The COM config exposes the security protocol as an int
 * and the window handle as a number or an object. The .NET config interface adds a typed
 * SecurityProtocolType property. Both handle properties are marked JsonIgnore.
 */
using System.Net;
using System.Runtime.InteropServices;

namespace ZalviRo.OAuth2.Client.Common
{
    public interface IAuthorizeNativeApp : IAuthorizeNativeAppCOM
    {
        /// <summary>
        /// Returns the typed config; the COM base offers LoadConfigCOM with the same parameters,
        /// returning object.
        /// </summary>
        IAuthorizeNativeAppConfig LoadConfig(string filePath, bool useProtectedData = true,
            bool localMachine = true, string password = null);
    }

    public interface IAuthorizeNativeAppConfig : IAuthorizeNativeAppConfigCOM
    {
        SecurityProtocolType SecurityProtocol { get; set; }
    }

    [ComVisible(true)]
    [Guid("FC089B21-28C9-4539-8D66-155E4B10162C")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAuthorizeNativeAppConfigCOM
    {
        ITokenData KnownTokenData { get; set; }
        int SecurityProtocolType { get; set; }

        OAuth2ProviderType OAuth2ProviderType { get; set; }

        string TenantId { get; set; }
        string TokenDataKeyInTokenDataMap { get; set; }
        string TokenEndpoint { get; set; }
        string ClientId { get; set; }
        string ClientSecret { get; set; }
        string ProxyAddress { get; set; }
        string AuthorizeEndpoint { get; set; }
        string Scopes { get; set; }
        bool TryUseWebView2IfPossible { get; set; }

        [global::Newtonsoft.Json.JsonIgnore]
        long Hwnd { get; set; }

        [global::Newtonsoft.Json.JsonIgnore]
        object HwndStr { get; set; }

        string ToJson(bool indented = false);
        void SaveConfig(string filePath, bool useProtectedData = true, bool localMachine = true, string password = null);
    }
}
