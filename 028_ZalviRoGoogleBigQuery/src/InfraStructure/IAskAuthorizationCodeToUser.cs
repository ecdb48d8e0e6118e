/*
 * Asks the user for an authorization code, returned as a SecureString.
 */
using System.Security;

namespace ZalviRo.Google.BigQuery.InfraStructure
{
    public interface IAskAuthorizationCodeToUser
    {
        SecureString GetAuthorization();
    }
}
