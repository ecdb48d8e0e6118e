/*
 * Contract for storing a map of token data in an entropy-protected file, and for renewing an
 * access token from a refresh token; TokenData.Refresh calls the last member.
 */
namespace ZalviRo.OAuth2.Client.Common
{
    public interface ITokenManager
    {
        void SaveGlobalTokenDataMap(string filePath, byte[] additionalEntropy, bool encryptForLocalMachine = false,
            int maxTries = 5);

        void LoadGlobalTokenDataMap(string filePath, byte[] additionalEntropy, bool encryptForLocalMachine = false,
            bool mergeWithCurrentTokenDataMap = true, int maxTries = 5, bool createNewOnError = true);
        ITokenData GetNewAccessTokenFromRefreshToken(ITokenData tokenData);
    }
}
