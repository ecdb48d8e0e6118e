/*
 * Looks up an OAuth2 access token in the global token cache and impersonates the Windows identity
 * stored with it, returning the impersonation handle to the caller.
 */
using System;
using DVBLL.OAuth2;
using DVWEB.oauth2;
using ZalviRo.Core.Security.Principal;
using ZalviRo.Core.Strings;

namespace DVWEB
{
    public class ImpersonateHelpers
    {
        public static IImpersonatedUser Impersonate(System.Web.HttpContext context, System.Security.SecureString accessToken)
        {
            string accessToken_nonSecure = null;

            try
            {
                // A null token means no impersonation and yields null rather than an error.
                if (accessToken == null)
                    return null;

                accessToken_nonSecure = accessToken.ToNonSecureString();
                TokensCacheValue record = Global.TokensCache.Lookup(accessToken_nonSecure);
                if (record == null)
                {
                    throw new OAuth2InvalidRequestException("invalid_access_token");
                }

                ImpersonateUserBase impersonateUser = new ImpersonateUser();

                return impersonateUser.Impersonate(record.WindowsIdentity);
            }
            catch (Exception)
            {
                throw;
            }
            finally
            {
                // The plain-text copy of the token is wiped on every exit path, including the
                // unknown-token exception.
                if (accessToken_nonSecure != null)
                    accessToken_nonSecure.Wipe();
            }
        }
    }
}
