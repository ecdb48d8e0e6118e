namespace ZalviRo.M3.MI.Client
{
  /// <summary>
  /// Declares the handler type for IConnection's OnConnectionBusyException event.
  /// </summary>
  public delegate void ConnectionBusyExceptionHandler(object sender, ConnectionBusyExceptionEventArgs e);
}
