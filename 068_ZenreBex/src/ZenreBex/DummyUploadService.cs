using System;
using System.ServiceModel;
using ZalviRo.Google.BigQuery.Client.Upload.WCF;

namespace ZenreBex
{
    /// <summary>
    /// Only the contract type handed to ServiceHost; every call reaches the shared UploadService
    /// from InstanceProvider, so none of these members are ever meant to run.
    /// </summary>
    // The host reads its instancing from this type: one instance context for the host's life, as
    // UploadService declares, so no session's end disposes the shared service.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, ConcurrencyMode = ConcurrencyMode.Multiple)]
    class DummyUploadService : IUploadService, IDisposable
    {
        public PingResponse Ping(PingRequest request)
        {
            // Reaching any of these means the instance provider was bypassed; failing loudly keeps
            // a caller from getting an empty result that looks like success.
            throw new NotSupportedException();
        }

        public void TEST()
        {
            throw new NotSupportedException();
        }

        public SubscribeClientResponse SubscribeClient(SubscribeClientRequest request)
        {
            throw new NotSupportedException();
        }

        public UnsubscribeClientResponse UnsubscribeClient(UnsubscribeClientRequest request)
        {
            throw new NotSupportedException();
        }

        public AddCSVFileResponse AddCSVFile(AddCSVFileRequest request)
        {
            throw new NotSupportedException();
        }

        public AddCSVFileResponse AddNSICSVFile(AddNSICSVFileRequest request)
        {
            throw new NotSupportedException();
        }

        public CreateSettingsResponse CreateSettings(CreateSettingsRequest request)
        {
            throw new NotSupportedException();
        }

        public AddSettingsResponse AddSettings(AddSettingsRequest request)
        {
            throw new NotSupportedException();
        }

        public PerformUploadsResponse PerformUploadsASAP(PerformUploadsRequest request)
        {
            throw new NotSupportedException();
        }

        public GetTableResponse GetTable(GetTableRequest request)
        {
            throw new NotSupportedException();
        }

        public DropResponse DropTable(DropRequest request)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Throws like the rest, so it must never be the instance the host disposes.
        /// </summary>
        public void Dispose()
        {
            throw new NotSupportedException();
        }
    }
}
