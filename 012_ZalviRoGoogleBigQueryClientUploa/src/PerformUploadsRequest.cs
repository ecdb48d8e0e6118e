/*
 * Request data contract with no members beyond its empty base class.
 */
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	[DataContract]
	public class PerformUploadsRequest : ClientRequest
	{
	}
}
