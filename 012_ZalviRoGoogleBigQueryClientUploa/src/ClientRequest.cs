/*
 * Empty base data contract that the request types derive from.
 */
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	[DataContract]
	public class ClientRequest
	{
		#region Constructors
		public ClientRequest() { }
		#endregion
	}
}
