/*
 * Hands out a new MetadataReader on each call, each one borrowing the same connection provider,
 * which the readers never dispose.
 */
namespace ZalviRo.M3.MI.Client
{
    public class MetadataReaderProvider : IMetadataReaderProvider
    {
        public MetadataReaderProvider(IConnectionProvider connectionProvider)
        {
            _connectionProvider = connectionProvider;
        }
        public IMetadataReader GetMetadataReader( )
        {
            return new MetadataReader(_connectionProvider);
        }

        private IConnectionProvider _connectionProvider;
    }
}
