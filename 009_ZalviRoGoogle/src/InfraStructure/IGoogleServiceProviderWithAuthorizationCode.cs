/*
 * An empty internal class with no members.
 */
using Google.Apis.Services;
using System.Security;
using DotNetOpenAuth.OAuth2;

namespace ZalviRo.Google.InfraStructure
{
    class IGoogleServiceProviderWithAuthorizationCode
    {
    }
}
