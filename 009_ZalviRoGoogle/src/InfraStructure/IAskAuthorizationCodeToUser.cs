using Google.Apis.Authentication.OAuth2;
using System.Security;

namespace ZalviRo.Google.InfraStructure
{
    /// <summary>
    /// Can ask the authorization code to the user
    /// </summary>
    public interface IAskAuthorizationCodeToUser
    {
        /// <summary>
        /// Returns the code the user typed in, as a SecureString.
        /// </summary>
        SecureString GetAuthorization();
    }
}
