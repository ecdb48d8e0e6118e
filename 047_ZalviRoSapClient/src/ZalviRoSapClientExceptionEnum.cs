namespace ZalviRo.Sap.Client {
    /// <summary>
    /// types of the main exception
    /// </summary>
    public enum ZalviRoSapClientExceptionEnum : int
    {
        /// <summary>
        /// no type
        /// </summary>
        Zero = 0,
        /// <summary>
        /// generic error
        /// </summary>
        Generic = 1,
        /// <summary>
        /// configuration not found
        /// </summary>
        ConfigurationNotFound = 2,
        /// <summary>
        /// host is empty
        /// </summary>
        HostIsEmpty = 3,
    }
}
