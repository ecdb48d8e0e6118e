/*
 * Obtains an authorization code for a URL, given a way to ask the user.
 */
using System;
using System.Security;

namespace ZalviRo.Google.BigQuery.InfraStructure
{
    public interface IAuthorizationCodeProvider
    {
        SecureString GetAuthorization(Uri url, IAskAuthorizationCodeToUser iAskAuthorizationCodeToUser);
    }
}
