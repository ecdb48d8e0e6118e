/*
 * Response carrying upload settings through the interface type; the KnownType lets the serializer
 * rebuild the internal UploadSettings class when the response is received.
 */
using ZalviRo.Google.BigQuery;
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	[DataContract]
	[KnownType(typeof(UploadSettings))] // Mono does not read the operations' ServiceKnownType
	public class CreateSettingsResponse : ClientResponse
	{
		#region Properties
		[DataMember]
		public IUploadSettings UploadSettings { get; set; }
		#endregion
	}
}
