using DVBLL.OAuth2.OAuth2FlowData;

namespace DVBLL.OAuth2
{
    /// <summary>
    /// The portal's OAuth2/OpenID Connect settings (its oauth2_* appSettings): the external identity
    /// provider's endpoints, the client the portal is registered as there, and the flow data of the
    /// sign-ins under way. The site implements it; DVBLL reads it through DVWEBGlobalPropertiesForDVBLL.
    /// </summary>
    public interface IOAuth2GlobalProperties
    {
        OAuth2FlowDataCache OAuth2FlowDataCache { get; }
        bool Enabled { get; }
        string AuthUri { get; }
        string Scope { get; }
        string ApiUri { get; }
        string Client_ID { get; }
        bool PKCE { get; }
        string Return_urlPKCE { get; }
        string Return_url { get; }
        string UserInfoUri { get; }
        bool RequiresPostForApiCalls { get; }
        bool RequiresBearerInAuthorizationHeader { get; }
        string TokenUri { get; }
        bool DefaultTokenEndpointRequiresSlashAtTheEndOfRedirectUriForRootUris { get; }
        bool TokenEndpointNeedsClientSecretInPKCEMode { get; }
        string ClientSecret { get; }
        string JwtCertificateFilePath { get; }
    }
}
