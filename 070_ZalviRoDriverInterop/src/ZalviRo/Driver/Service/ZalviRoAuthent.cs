/*
 * Adds identity headers to WCF messages on both sides of an endpoint. Once ZalviRoAuthentBehavior
 * is added to an endpoint, it installs a client inspector that stamps each request with its stored
 * dvuser and cnxid values. It also installs a dispatch inspector that reads those headers on
 * arrival, resolves a user name, and writes user and cnxid into the current operation's outgoing
 * headers.
 */
namespace ZalviRo.Driver.Service {
	using System.Runtime.CompilerServices;

	#region usings

	using System;
	using System.Data.Common;
	using System.Threading;
	using System.Security.Principal;
	using System.Security.Cryptography;

	using System.ServiceModel;
	using System.ServiceModel.Dispatcher;
	using System.ServiceModel.Description;
	using System.ServiceModel.Channels;
	using System.ServiceModel.Configuration;

	using ZalviRo.Configuration;
	using ZalviRo.Driver.WCF;
	#endregion

	#region Exceptions
	/// <summary>
	/// Raised as a sender fault with code ZalviRoAuthenticationFault in the zalviro.dal.service
	/// namespace. Its reason text is tagged with the current thread's UI culture.
	/// </summary>
	class RequestZalviRoAuthentFault : FaultException {
		public RequestZalviRoAuthentFault(string validationErrorDetail) : base(new FaultReason(new FaultReasonText( validationErrorDetail, Thread.CurrentThread.CurrentUICulture )),
		FaultCode.CreateSenderFaultCode( "ZalviRoAuthenticationFault", "zalviro.dal.service" )) {}
	}

	#endregion

	// Message Dispatch Inspector classes, the interfaces required to implement them,
	#region Message Dispatch Inspector Classes

#pragma warning disable S2933 // Fields that are only assigned in the constructor should be "readonly"
	class ZalviRoAuthentDispatchMessageInspector : IDispatchMessageInspector {
		public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext) {
			string _cnxID = null;
			string user = null;
			string company = null;
			MyAuthHelper.protocol protocol;
			// FindHeader returns -1 when the header is absent, so a request without cnxid leaves
			// _cnxID null.
			int idxHeader = request.Headers.FindHeader("cnxid", "zalviro.dal.service");
			if (idxHeader >= 0)
				_cnxID = request.Headers.GetHeader<string>(idxHeader);
			idxHeader = request.Headers.FindHeader("dvuser", "zalviro.dal.service");
			if (idxHeader >= 0) {
				string header = request.Headers.GetHeader<string>(idxHeader);
				string dvUser;
				// When CrackParameter accepts the header, the remainder is split on '@'. For
				// "user@company" the user is the first piece and the company the second; a bare
				// "user" leaves company null. Otherwise the whole raw header becomes the user
				// name.
				if (MyAuthHelper.CrackParameter(header, out protocol, out dvUser)) { 
					// header is in protocol@user[@company] format
					String[] tmp = dvUser.Split('@');
					user = tmp[0];
					if (tmp.GetLength(0) > 1)
						company = tmp[1];
				}
				else {
					// header is in user_name[`CompanyAba`] format (backward compatibility)
							user = header;
				}
			}
			else {
				// take it from the Anonymous Impersonate object
				protocol = MyAuthHelper.protocol.Windows;
				// Without a dvuser header, the Windows identity is used and its domain prefix is
				// stripped, so "DOMAIN\name" becomes "name". A name without a backslash is kept as
				// is.
				user = System.ServiceModel.ServiceSecurityContext.Current.WindowsIdentity.Name;
				// Strip off the domain part from the username
				// do it here so the business tier will have the same format when the request for local servicesls
				String[] tmp = user.Split('\\');
				if (tmp.GetLength(0) > 1)
					user = tmp[1];
			}
			// Both headers are always added, even when cnxid was missing and _cnxID is still null.
			OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("user", "zalviro.dal.service", user));
			OperationContext.Current.OutgoingMessageHeaders.Add(MessageHeader.CreateHeader("cnxid", "zalviro.dal.service", _cnxID));
			return (null);
		}

		public void BeforeSendReply(ref Message reply, object correlationState) {}
	}

	class ZalviRoAuthentClientMessageInspector : IClientMessageInspector {
#pragma warning disable CS0649
		internal string dvUser;
		internal string cnxID;
#pragma warning restore CS0649

		public ZalviRoAuthentClientMessageInspector(string _dvUser,string _cnxID) {
			dvUser = _dvUser;
			cnxID = _cnxID;
		}

		/// <summary>
		/// A header is written only when its value is non-null, so a null leaves that header out of
		/// the request entirely.
		/// </summary>
		public object BeforeSendRequest(ref Message request, IClientChannel channel) {
			if (dvUser != null)
				request.Headers.Add(MessageHeader.CreateHeader("dvuser", "zalviro.dal.service", dvUser));
			if (cnxID != null)
				request.Headers.Add(MessageHeader.CreateHeader("cnxid", "zalviro.dal.service", cnxID));
			return null;
		}

		public void AfterReceiveReply(ref Message reply, object correlationState) {}
	}
#pragma warning restore S2933 // Fields that are only assigned in the constructor should be "readonly"
	/// <summary>
	/// The parameterless constructor leaves dvUser and cnxID null. Client inspectors built from
	/// such a behavior therefore send neither header.
	/// </summary>
	public class ZalviRoAuthentBehavior : IEndpointBehavior {
#pragma warning disable 414
		string dvUser;
		string cnxID;
#pragma warning restore 414
		public ZalviRoAuthentBehavior() { }

		public ZalviRoAuthentBehavior(string _dvUser, string _cnxID) {
			dvUser = _dvUser;
			cnxID = _cnxID;
		}

		public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters) {}

		public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime) {
			ZalviRoAuthentClientMessageInspector inspector = new ZalviRoAuthentClientMessageInspector(dvUser, cnxID);
			clientRuntime.MessageInspectors.Add(inspector);
		}

		/// <summary>
		/// The stored dvUser and cnxID are not used here, because the dispatch inspector reads
		/// everything from the incoming message.
		/// </summary>
		public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher) {
			ZalviRoAuthentDispatchMessageInspector inspector = new ZalviRoAuthentDispatchMessageInspector();
			endpointDispatcher.DispatchRuntime.MessageInspectors.Add(inspector);
		}

		public void Validate(ServiceEndpoint endpoint) { }
	}

	#endregion
}
