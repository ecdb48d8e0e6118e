/*
 * Response data contract with upper-case and lower-case string fields and two user names, one for
 * the service thread and one for the client.
 */
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	[DataContract]
	public class PingResponse : ClientResponse
	{
		#region Properties

		[DataMember]
		public string StringToUpper { get; set; }

		[DataMember]
		public string StringToLower { get; set; }
		[DataMember]
		public string ServiceThreadUserName { get; set;}

		[DataMember]
		public string ClientUserName { get; set; }
		#endregion

	}
}
