using ZalviRo.TabularData.Config;
using ZalviRo.TabularData.Credentials;
using ZalviRo.TabularData.Data;
using ZalviRo.TabularData.Metadata;
using System;

namespace ZalviRo.TabularData.Provider
{
    /// <summary>
    /// A data provider that gererate rowset and column sets metadata based on entities (named tabular data set).
    /// </summary>
    public interface IProvider : IDisposable
    {
        /// <summary>
        /// A Guid that univoquely identify providers. This guid is used for example when caching metadata accros sessions.
        /// </summary>
        Guid Guid { get; }

        /// <summary>
        /// The configuration associated with this provider, common to any session instanciated from this provider.
        /// </summary>
        IConfiguration Config { get; } // no set

        /// <summary>
        /// Credentials associated with this provider.
        /// </summary>
        ICredentialsProvider CredentialsProvider { get; } // no set

        /// <summary>
        /// Supress any messages.
        /// </summary>
        bool QuietMode { get; } // no set

        /// <summary>
        /// Gets the entities provider shared by all sessions issued from this instance of this provider.
        /// </summary>
        /// <value>The entities provider.</value>
        IEntitiesProvider EntitiesProvider { get; }
        /// <summary>
        /// Gets the columnset provider shared by all sessions issued from this instance of this provider.
        /// </summary>
        /// <value>The entity metadata provider.</value>
        IFieldInfoProvider FieldsProvider { get; }
        /// <summary>
        /// Gets the rowsets provider shared by all sessions issued from this instance of this provider.
        /// </summary>
        IRowsProviderProvider RowsProviderProvider { get; }
    }
}
