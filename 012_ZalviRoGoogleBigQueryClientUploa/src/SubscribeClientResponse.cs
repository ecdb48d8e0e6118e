/*
 * Empty response data contract that adds nothing to ClientResponse.
 */
using ZalviRo.Google.BigQuery;
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	[DataContract]
	public class SubscribeClientResponse : ClientResponse { }
}
