/*
 * Response data contract whose only serialized member is a single string property.
 */
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	[DataContract]
	public class AddSettingsResponse : ClientResponse
	{
		#region Properties
		[DataMember]
		public string TESTSTRING { get; set; }
		#endregion
	}
}
