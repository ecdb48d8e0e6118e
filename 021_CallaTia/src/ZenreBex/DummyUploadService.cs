/*
 * Implements IUploadService and IDisposable with members that all throw NotImplementedException,
 * Dispose included. Its only shown use is as the service type passed to each ServiceHost in
 * UploadService. That host is also given an InstanceProvider, and its GetInstance returns a
 * separate IUploadService object built from the configuration parameters. The class therefore
 * gives the host a concrete type that carries the contract, while the working implementation lives
 * in that provider's object.
 */
using ZalviRo.Google.BigQuery.Client.Upload.WCF;

namespace ZenreBex
{
    class DummyUploadService : IUploadService, System.IDisposable
    {
        public PingResponse Ping(PingRequest request)
        {
            throw new System.NotImplementedException();
        }

        public void TEST()
        {
            throw new System.NotImplementedException();
        }

        public SubscribeClientResponse SubscribeClient(SubscribeClientRequest request)
        {
            throw new System.NotImplementedException();
        }

        public UnsubscribeClientResponse UnsubscribeClient(UnsubscribeClientRequest request)
        {
            throw new System.NotImplementedException();
        }

        public AddCSVFileResponse AddCSVFile(AddCSVFileRequest request)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Returns the same response type as AddCSVFile, matching the contract's signature.
        /// </summary>
        public AddCSVFileResponse AddNSICSVFile(AddNSICSVFileRequest request)
        {
            throw new System.NotImplementedException();
        }

        public CreateSettingsResponse CreateSettings(CreateSettingsRequest request)
        {
            throw new System.NotImplementedException();
        }

        public AddSettingsResponse AddSettings(AddSettingsRequest request)
        {
            throw new System.NotImplementedException();
        }

        public PerformUploadsResponse PerformUploadsASAP(PerformUploadsRequest request)
        {
            throw new System.NotImplementedException();
        }

        public GetTableResponse GetTable(GetTableRequest request)
        {
            throw new System.NotImplementedException();
        }

        public DropResponse DropTable(DropRequest request)
        {
            throw new System.NotImplementedException();
        }

        /// <summary>
        /// Disposing an instance of this class throws instead of completing.
        /// </summary>
        public void Dispose()
        {
            throw new System.NotImplementedException();
        }
    }
}
