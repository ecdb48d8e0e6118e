using ZalviRo.Google.BigQuery;
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	/// <summary>
	/// Returns the settings built for a create-settings request.
	/// </summary>
	[DataContract]
	public class CreateSettingsResponse : ClientResponse
	{
		#region Properties
		[DataMember]
		public IUploadSettings UploadSettings { get; set; }
		#endregion
	}
}
