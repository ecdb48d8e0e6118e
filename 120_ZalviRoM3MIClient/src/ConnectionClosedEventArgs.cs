/*
 * Declares the handler type for IConnection's OnConnectionClosed event, receiving
 * ConnectionEventArgs.
 */
namespace ZalviRo.M3.MI.Client
{
  public delegate void ConnectionClosedHandler(object sender, ConnectionEventArgs e);
}
