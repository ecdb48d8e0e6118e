/*
 * WCF duplex contract for the upload service. Clients ping it, subscribe and unsubscribe for
 * events that come back through IUploadEvents, and register CSV files and upload settings. They
 * can also ask for uploads to run as soon as possible, and fetch or drop tables. Every
 * request/response operation declares ServerFault, so a server failure reaches the client as
 * FaultException<ServerFault>, not as a generic fault.
 */
using System.ServiceModel;
using System.Data;
using System.Collections.Generic;
using System;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	/// <summary>
	/// The callback contract needs a duplex binding, and the client must supply an IUploadEvents
	/// instance that the server calls back on.
	/// </summary>
	[ServiceContract(CallbackContract = typeof(IUploadEvents))]
    public interface IUploadService : IDisposable
    {
        [OperationContract]
        [FaultContract(typeof(ServerFault))]
        PingResponse Ping(PingRequest request);

        /// <summary>
        /// One-way: the caller gets no reply and cannot receive a fault from this call.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void TEST();

		[OperationContract]
        [FaultContract(typeof(ServerFault))]
        SubscribeClientResponse SubscribeClient(SubscribeClientRequest request);

        [OperationContract]
        [FaultContract(typeof(ServerFault))]
        UnsubscribeClientResponse UnsubscribeClient(UnsubscribeClientRequest request);

        /// <summary>
        /// ServiceKnownType adds List&lt;SqlDbType&gt; to the types the serializer accepts in this
        /// operation's messages.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServerFault))]
        [ServiceKnownType(typeof(List<SqlDbType>))]
        AddCSVFileResponse AddCSVFile(AddCSVFileRequest request);

        /// <summary>
        /// Returns the same response type as AddCSVFile, and also registers List&lt;string&gt; as a
        /// known type.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(ServerFault))]
        [ServiceKnownType(typeof(List<SqlDbType>))]
        [ServiceKnownType(typeof(List<string>))]
        AddCSVFileResponse AddNSICSVFile(AddNSICSVFileRequest request);

        [OperationContract]
        [FaultContract(typeof(ServerFault))]
        [ServiceKnownType(typeof(UploadSettings))]
        [ServiceKnownType(typeof(List<SqlDbType>))]
        CreateSettingsResponse CreateSettings(CreateSettingsRequest request);

        [OperationContract]
        [FaultContract(typeof(ServerFault))]
        [ServiceKnownType(typeof(UploadSettings))]
        [ServiceKnownType(typeof(List<SqlDbType>))]
        AddSettingsResponse AddSettings(AddSettingsRequest request);

        [OperationContract]
        [FaultContract(typeof(ServerFault))]
        PerformUploadsResponse PerformUploadsASAP(PerformUploadsRequest request);

        [OperationContract]
        [FaultContract(typeof(ServerFault))]
        GetTableResponse GetTable(GetTableRequest request);

        [OperationContract]
        [FaultContract(typeof(ServerFault))]
        DropResponse DropTable(DropRequest request);
    }
}
