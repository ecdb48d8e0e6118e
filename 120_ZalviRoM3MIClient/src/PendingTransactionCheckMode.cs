namespace ZalviRo.M3.MI.Client
{
  /// <summary>
  /// Off is the first member, so it is also the value of an unset field.
  /// </summary>
  public enum PendingTransactionCheckMode
  {
    /// <summary>
    /// Never check and never raise exception
    /// </summary>
    Off,
    /// <summary>
    /// Check if pending transaction, skip it if any and never raised exception
    /// </summary>
    Skip,
    /// <summary>
    /// Check if pending transaction, skip it and raise an exception if any
    /// </summary>
    SkipAndThrow,
    /// <summary>
    /// Check if pending transaction, receive it, disconnect, raise an exception if any
    /// </summary>
    DisconnectAndThrow
  }
}
