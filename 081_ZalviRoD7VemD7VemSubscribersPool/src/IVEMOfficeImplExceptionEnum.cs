namespace ZalviRo.D7Vem.D7VemSubscribersPool
{
    /// <summary>
    /// Exceptions list.
    /// </summary>
    public enum IVEMOfficeImplExceptionEnum
    {
        /// <summary>
        /// Zero exception.
        /// </summary>
        Zero = 0,

        /// <summary>
        /// Generic exception.
        /// </summary>
        Generic = 1,

        /// <summary>
        /// Subscriber id not found.
        /// </summary>
        SubscriberIdNotFound = 1001,

        /// <summary>
        /// Pool is now disposed.
        /// </summary>
        PoolIsNowDisposed = 1002,

        /// <summary>
        /// Export id not found.
        /// </summary>
        ExportIdNotFound = 2001,

        /// <summary>
        /// Export is null.
        /// </summary>
        ExportIdIsNull = 2002,
    }
}
