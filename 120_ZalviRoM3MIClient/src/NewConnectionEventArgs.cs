/*
 * Declares NewConnectionHandler, a delegate receiving a sender object and ConnectionEventArgs.
 */
namespace ZalviRo.M3.MI.Client
{
  public delegate void NewConnectionHandler(object sender, ConnectionEventArgs e);
}
