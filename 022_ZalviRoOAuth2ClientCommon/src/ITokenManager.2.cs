/*
 * Declares the token manager contract: saving and loading a global map of token data to and from
 * an encrypted file with a retry count, optionally merging with the current map, and exchanging a
 * refresh token for a new access token.
 */
using ZalviRo.Core.Security.Principal;

namespace ZalviRo.OAuth2.Client.Common
{
    public interface ITokenManager
    {
        void SaveGlobalTokenDataMap(string filePath,
            byte[] additionalEntropy,
            bool encryptForLocalMachine = false,
            int maxTries = 5);

        void LoadGlobalTokenDataMap(string filePath,
            byte[] additionalEntropy,
            bool encryptForLocalMachine = false,
            bool mergeWithCurrentTokenDataMap = true,
            int maxTries = 5,
            bool createNewOnError = true);

        ITokenData GetNewAccessTokenFromRefreshToken(ITokenData tokenData);
    }
}
