using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	/// <summary>
	/// Carries upload settings supplied by the client to the service.
	/// </summary>
	[DataContract]
	[KnownType(typeof(UploadSettings))] // Mono does not read the operations' ServiceKnownType
	public class AddSettingsRequest : ClientRequest
	{
		[DataMember]
		public IUploadSettings UploadSettings { get; set; }
	}
}
