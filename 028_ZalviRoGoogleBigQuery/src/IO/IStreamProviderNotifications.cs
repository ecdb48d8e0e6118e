/*
 * Receives upload notifications, such as a part number, with untyped data.
 */
namespace ZalviRo.Google.BigQuery.IO
{
    public interface IStreamProviderNotifications
    {
        void Notify(StreamProviderNotifications notification, object data);
    }
}
