using System;
using System.Security;
using ZalviRo.Google.BigQuery;
using ZalviRo.Google.BigQuery.InfraStructure;

namespace ZalviRo.Google.InfraStructure
{
    /// <summary>
    /// Identifies the application (IClientIdentifyProvider)
    /// Provide the capacity to get the service object (IPersistProvider)
    /// When the object uses a Refresh Token provider, then it provide an user interface to refresh the token.  (INotifyRefreshTokenChanged)
    /// </summary>
    public interface IGoogleServiceProviderWithAuthorizationCode<TService> : IGoogleServiceProvider<TService>, IDisposable
    {
        IAuthorizationCodeProvider AuthorizationCodeProvider { get; }
        SecureString RefreshToken { get; }
        /// <summary>
        /// Raised when the refresh token changes, so that listeners can persist the new value.
        /// </summary>
        event EventHandler<RefreshTokenChangedArgs> OnRefreshTokenChanged;
    }

    /// <summary>
    /// Base contract: hands out the service object, and the provider must be disposed.
    /// </summary>
    public interface IGoogleServiceProvider<TService> : IDisposable
    {
        TService GetService();
    }
}
