/*
 * Supplies an authorization code fixed at construction. GetAuthorization returns that same
 * SecureString on every call without asking anyone, and AuthorizationCodeProvider opens no browser
 * for this type.
 */
using System.Security;
using ZalviRo.Google.BigQuery.InfraStructure;

namespace ZalviRo.Google.InfraStructure
{
    public class ProvideAuthorizationCodeWithPredefinedCode : IAskAuthorizationCodeToUser
    {
        SecureString authorizationCode;

        public ProvideAuthorizationCodeWithPredefinedCode(SecureString authorizationCode)
        {
            this.authorizationCode = authorizationCode;
        }

        public SecureString GetAuthorization()
        {
            return authorizationCode;
        }
    }
}
