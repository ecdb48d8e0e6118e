/*
 * One-way callback contract the upload service uses to push server events to clients.
 */
using System.ServiceModel;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
    public interface IUploadEvents
    {
        [OperationContract(IsOneWay = true)]
        void OnServerEvent(UploadEventsArgs args);
    }
}
