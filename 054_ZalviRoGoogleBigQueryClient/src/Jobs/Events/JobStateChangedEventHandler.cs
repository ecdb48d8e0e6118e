/*
 * Handler signature for state changes raised by the watcher thread's OnJobStateChanged.
 */
namespace ZalviRo.Google.BigQuery.Client.Jobs.Events {
  public delegate void JobStateChangedEventHandler(
    object sender,
    JobStateChangedEventArgs e
  );

}
