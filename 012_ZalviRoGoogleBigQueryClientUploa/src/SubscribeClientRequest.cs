/*
 * Request data contract naming the events a client subscribes to; the constructor defaults the
 * choice to SubscribeTo.All.
 */
using System.Linq;
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	[DataContract]
	public class SubscribeClientRequest : ClientRequest
	{
		#region Properties
		[DataMember]
		public SubscribeTo What { get; set; }
		#endregion
		#region Constructors
		public SubscribeClientRequest(SubscribeTo what = SubscribeTo.All) : base() {
			this.What = what;
		}
		#endregion
	}
}
