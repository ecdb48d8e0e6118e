using System;
using System.Runtime.Serialization;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF
{
	/// <summary>
	/// Fault contract carrying the exception type name and message.
	/// </summary>
	[DataContract]
	public class ServerFault
	{
		// Provides WCF a way to pass exception data in response to requests for which a fault was raised.
		public ServerFault()
		{
			// Without a given type, the fault reports System.Exception.
			Type exType = typeof(Exception);
			this.ExceptionTypeName = exType.Name;
			this.ExceptionTypeFullName = exType.FullName;
		}

		public ServerFault(Type type) { this.setTypename(type); }

		[DataMember]
		public string ExceptionTypeName { get; set; }

		[DataMember]
		public string ExceptionTypeFullName { get; set; }

		[DataMember]
		public string Message { get; set; }

		private void setTypename(Type type)
		{
			this.ExceptionTypeName = type.Name;
			this.ExceptionTypeFullName = type.FullName;
		}
	}
}
