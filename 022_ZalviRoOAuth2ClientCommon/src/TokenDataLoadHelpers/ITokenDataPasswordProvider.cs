/*
 * Contract for looking up a password by entry name under a base target.
 */
namespace ZalviRo.OAuth2.Client.Common.TokenDataLoadHelpers
{
    public interface ITokenDataPasswordProvider
    {
        string BaseTarget { get; set; }
        string GetPassword(string entry = "token.dat", string baseTarget = null);
    }
}
