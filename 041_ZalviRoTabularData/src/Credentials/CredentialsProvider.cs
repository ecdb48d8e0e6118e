/*
 * Hands out the single credentials object it was built with, the same instance on every call.
 */
namespace ZalviRo.TabularData.Credentials
{
    public class CredentialsProvider : ICredentialsProvider
    {
        ICredentials _credentials;
        public CredentialsProvider(ICredentials credentials)
        {
            _credentials = credentials;
        }

        public ICredentials GetCredentials()
        {
            return _credentials;
        }
    }
}
