/*
 * Handler signature for job completion, raised by JobStateCheck and by the watcher thread.
 */
namespace ZalviRo.Google.BigQuery.Client.Jobs.Events {
  public delegate void JobCompletedEventHandler(
    object sender,
    JobCompletedEventArgs e
  );

}
