/*
 * Declares ConnectionDisposedHandler, a delegate receiving a sender object and
 * ConnectionEventArgs.
 */
namespace ZalviRo.M3.MI.Client
{
  public delegate void ConnectionDisposedHandler(object sender, ConnectionEventArgs e);
}
