/*
 * Empty response data contract that adds nothing to ClientResponse.
 */
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	[DataContract]
	public class UnsubscribeClientResponse : ClientResponse { }
}
