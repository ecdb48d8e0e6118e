/*
 * Empty data contract deriving from ClientResponse; it adds no members.
 */
using ZalviRo.Google.BigQuery;
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	[DataContract]
	public class AddCSVFileResponse : ClientResponse
	{
	}
}
