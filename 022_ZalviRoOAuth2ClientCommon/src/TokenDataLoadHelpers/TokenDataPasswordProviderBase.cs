/*
 * Base for password providers; it presets BaseTarget and leaves the lookup to subclasses.
 */
namespace ZalviRo.OAuth2.Client.Common.TokenDataLoadHelpers
{
    public abstract class TokenDataPasswordProviderBase : ITokenDataPasswordProvider
    {
        public TokenDataPasswordProviderBase()
        {
            BaseTarget = "ZalviRo/TokenPasswords";
        }

        public string BaseTarget { get; set; }

        public abstract string GetPassword(string entry = "token.dat", string baseTarget = null);
    }
}
