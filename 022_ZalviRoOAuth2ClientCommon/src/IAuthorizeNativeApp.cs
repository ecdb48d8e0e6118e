/*
 * Declares the contracts for configuring and running an OAuth2 authorization for a native app and
 * for showing its window; none of them holds behavior. Each .NET interface extends a COM-visible
 * dual interface of the same shape. The .NET side adds only members whose types suit .NET callers,
 * such as the typed config and SecurityProtocolType, while the COM side exposes object and int
 * versions. The config carries endpoints, client credentials, scopes, proxy and a window handle,
 * and can be turned into JSON or saved to a file.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;

namespace ZalviRo.OAuth2.Client.Common
{
    /// <summary>
    /// Flag values combine, so Mail | Drive is 3. Zero and None share the value 0, so either name
    /// means no facility.
    /// </summary>
    [Flags]
    [ComVisible(true), Guid("1857FD96-25E2-400F-8FE9-60653EC474F2")]
    public enum FacilityType
    {
        Zero = 0,
        None = 0,
        Mail = 1,
        Drive = 2
    }

    public interface IAuthorizeNativeApp : IAuthorizeNativeAppCOM
    {
        IAuthorizeNativeAppConfig LoadConfig(string filePath, bool useProtectedData = true, bool localMachine = true,
            string password = null);
    }

    /// <summary>
    /// A dual interface can be called both through its vtable and through IDispatch. The Guid fixes
    /// the COM identity, so changing it breaks clients built against it.
    /// </summary>
    [ComVisible(true), Guid("5AC1BFE8-077F-48CA-AB6C-1C5A74D9586D"),
     InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAuthorizeNativeAppCOM
    {
        ITokenData AuthorizeOrRefreshTokenIfNeededNativeApp(IAuthorizeNativeAppConfig config);

        /// <summary>
        /// Returns object for COM callers, while LoadConfig on the derived interface returns the
        /// typed config.
        /// </summary>
        object LoadConfigCOM(string filePath, bool useProtectedData = true, bool localMachine = true,
            string password = null);

        string GetMailScopes(OAuth2ProviderType oauth2ProviderType);
        string GetMailServer(OAuth2ProviderType oauth2ProviderType);
        ITokenData LoadTokenData(string filePath, byte[] additionalEntropy, bool encryptForLocalMachine = false, int maxTries = 5,
            bool throwOnError = false);
        string GetScopes(OAuth2ProviderType oauth2ProviderType, FacilityType facilityType);
    }

    public interface IAuthorizeNativeAppConfig : IAuthorizeNativeAppConfigCOM
    {
        SecurityProtocolType SecurityProtocol { get; set; }
    }

    [ComVisible(true), Guid("FC089B21-28C9-4539-8D66-155E4B10162C"),
     InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IAuthorizeNativeAppConfigCOM
    {
        ITokenData KnownTokenData { get; set; }
        /// <summary>
        /// Sits beside the typed SecurityProtocol on IAuthorizeNativeAppConfig, which is not
        /// COM-visible; this one is a plain int.
        /// </summary>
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
        /// <summary>
        /// Hwnd and HwndStr are marked for Newtonsoft to skip when serializing, so a window handle
        /// is left out of the JSON form.
        /// </summary>
        [global::Newtonsoft.Json.JsonIgnore]
        long Hwnd { get; set; }
        [global::Newtonsoft.Json.JsonIgnore]
        object HwndStr { get; set; }
        string ToJson(bool indented = false);
        void SaveConfig(string filePath, bool useProtectedData = true, bool localMachine = true, string password = null);
    }
    [ComVisible(true), Guid("067288AB-B260-4F87-88B3-9E8375AA01C3"),
     InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICnDOAuthClientWinForms
    {
        void ShowAuthorizeWindow(string authorizeUrl, ICnDOAuthClientWinFormsEvents events, IntPtr hwnd);
        
        void CloseAuthorizeWindow();
    }

    public interface ICnDOAuthClientWinFormsEvents
    {
        /// <summary>
        /// COM callers reach this event through dispatch id 1, so the id must stay stable.
        /// </summary>
        [DispId(1)]
        void OnAuthorizationWindowClosed();
    }
}
