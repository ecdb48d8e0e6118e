namespace ZalviRo.Google.BigQuery.Jobs
{
    public interface IWaitCallback
    {
        // callback returns true for cancel/timeout
        bool CancelWait();
    }
}
