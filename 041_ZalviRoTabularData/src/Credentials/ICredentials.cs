using System.Security;

namespace ZalviRo.TabularData.Credentials
{
    /// <summary>
    /// Credentials attached to a provider.
    /// </summary>
    public interface ICredentials
    {
        /// <summary>
        /// Supports scenario where the provider instance has not been issued from a call to IProviderProvider.GetProvider,
        /// where a credentials provider is expected by default had in passed. Therefore ICredentials class should reflect this fact.
        /// </summary>
        string ExternallyIdentifiedUserString { get; set; }
    }

    public interface ICredentialsProvider
    {
        /// <summary>
        /// Returns the credentials to use.
        /// </summary>
        ICredentials GetCredentials();
    }

    public interface IUserPasswordCredentials : ICredentials
    {
        /// <summary>
        /// User name and password credentials. The password is kept as a SecureString.
        /// </summary>
        string UserID { get; set; }
        SecureString Password { get; set; }
    }
}
