using ZalviRo.TabularData.Caching.Provider;
using ZalviRo.TabularData.Config;
using ZalviRo.TabularData.Credentials;

namespace ZalviRo.TabularData.Provider
{
    /// <summary>
    /// Provider that generates tabular data set metadata.
    /// </summary>
    public interface IProviderProvider
    {
        // Caching features of this provider, which are generaly speaking supported
        // by all connectors based on an RDBMS.
        CachingFeatures CachingFeatures { get; set; }

        /// <summary>
        /// Gets an instance of a provider.
        /// </summary>
        /// <param name="quietMode">If set to <c>true</c> then the provider will not prompt for user interaction.</param>
        /// <returns>IProvider implementation.</returns>
        IProvider GetProvider(IConfiguration config, ICredentialsProvider credentialsProvider = null, bool quietMode = false);
    }
}
