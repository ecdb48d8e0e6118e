/*
 * Declares the delegate signature for handlers that receive ExportDeletedEventArgs notifications.
 */
namespace ZalviRo.D7Vem.D7VemSubscribersPool
{
    internal delegate void ExportDeletedEventHandler(object sender, ExportDeletedEventArgs e);
}
