namespace ZalviRo.Google.BigQuery.IO
{
    public enum StreamProviderNotifications
    {
        Zero = 0,
        /// <summary>
        /// Sent when a new numbered part of a stream begins.
        /// </summary>
        StreamPartNumber,
        /// <summary>
        /// Sent with the size of a part's first chunk, once it is read.
        /// </summary>
        FirstChunkNonEmpty
    }
}
