/*
 * Declares the handler type for IConnection's OnConnectionEstablished event, receiving
 * ConnectionEventArgs.
 */
namespace ZalviRo.M3.MI.Client
{
  public delegate void ConnectionEstablishedHandler(object sender, ConnectionEventArgs e);
}
