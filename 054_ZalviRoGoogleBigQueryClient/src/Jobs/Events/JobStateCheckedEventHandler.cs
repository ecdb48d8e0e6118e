/*
 * Handler signature for every poll result the watcher thread's OnJobStateChecked raises.
 */
namespace ZalviRo.Google.BigQuery.Client.Jobs.Events {
  public delegate void JobStateCheckedEventHandler(
    object sender, 
    JobStateCheckedEventArgs e
  );

}
