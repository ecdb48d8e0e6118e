/*
 * Empty base data contract that the response types derive from.
 */
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	[DataContract]
	public class ClientResponse
	{
		#region Constructors
		public ClientResponse() { }
		#endregion
	}
}
