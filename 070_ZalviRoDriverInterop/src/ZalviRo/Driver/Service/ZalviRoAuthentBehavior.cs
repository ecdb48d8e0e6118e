/*
 * Carries the dvuser and cnxid values between client and service as custom message headers in the
 * zalviro.dal.service namespace. ZalviRoAuthentBehavior is added to an endpoint. On the client it
 * installs an inspector that writes those headers on each request. On the service it installs one
 * that reads them, resolves a user name, and writes user and cnxid headers onto the reply.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Dispatcher;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.Threading;

namespace ZalviRo.Driver.Service
{
	/// <summary>
	/// Fault with a sender fault code in the same header namespace. Its reason text is tagged with
	/// the current thread's UI culture.
	/// </summary>
	internal class RequestZalviRoAuthentFault : FaultException
	{
		public RequestZalviRoAuthentFault( string validationErrorDetail ) :
			base( new FaultReason( new FaultReasonText( validationErrorDetail, Thread.CurrentThread.CurrentUICulture ) ),
			FaultCode.CreateSenderFaultCode( "ZalviRoAuthenticationFault", "zalviro.dal.service" ) )
		{ }
	}

	class ZalviRoAuthentDispatchMessageInspector : IDispatchMessageInspector
	{
		public object AfterReceiveRequest( ref System.ServiceModel.Channels.Message request, System.ServiceModel.IClientChannel channel, System.ServiceModel.InstanceContext instanceContext )
		{
			string incomingCnxID = null;
			string user = null;
			string company = null;
			ZalviRo.Driver.WCF.MyAuthHelper.protocol protocol;
			// FindHeader returns -1 when the header is absent. In that case cnxid stays null and
			// is still added to the reply as a null header.
			int icnxid = request.Headers.FindHeader( "cnxid", "zalviro.dal.service" );
			if( icnxid >= 0 )
			{
				incomingCnxID = request.Headers.GetHeader<String>( icnxid );
			}
			
			int index = request.Headers.FindHeader( "dvuser", "zalviro.dal.service" );
			if( index >= 0 )
			{
				string val = request.Headers.GetHeader<String>( index );
				string cracked;
				// When the value parses, the cracked text is split on '@': "user1@companyA" gives
				// user "user1" and company "companyA". A value that does not parse is used whole
				// as the user name.
				if( ZalviRo.Driver.WCF.MyAuthHelper.CrackParameter( val, out protocol, out cracked ) )
				{
					string[] tab = cracked.Split( '@' );
					user = tab[0];
					if( tab.GetLength( 0 ) > 1 )
					{
						company = tab[1];
					}
				}
				else
				{
					user = val;
				}
			}
			else
			{
				
				protocol = WCF.MyAuthHelper.protocol.NT;
				user = ServiceSecurityContext.Current.WindowsIdentity.Name;
				string[] tab = user.Split( '\\' );
				if( tab.GetLength( 0 ) > 1 )
				{
					user = tab[1];
				}
			}
			// Headers added to the current operation's outgoing headers travel on the reply, not
			// on the request.
			System.ServiceModel.OperationContext.Current.OutgoingMessageHeaders.Add( MessageHeader.CreateHeader( "user", "zalviro.dal.service", user ) );
			System.ServiceModel.OperationContext.Current.OutgoingMessageHeaders.Add( MessageHeader.CreateHeader( "cnxid", "zalviro.dal.service", incomingCnxID ) );
			// Returns null as the correlation state, which BeforeSendReply then receives.
			return null;
		}

		public void BeforeSendReply( ref System.ServiceModel.Channels.Message reply, object correlationState ) { }
	}

	class ZalviRoAuthentClientMessageInspector : IClientMessageInspector
	{
		internal string dvUser;
		internal string cnxID;

		public ZalviRoAuthentClientMessageInspector( string _dvUser, string _cnxID )
		{
			dvUser = _dvUser;
			cnxID = _cnxID;
		}

		/// <summary>
		/// Null values are skipped, so a behavior built with the parameterless constructor sends no
		/// headers at all.
		/// </summary>
		public object BeforeSendRequest( ref System.ServiceModel.Channels.Message request, System.ServiceModel.IClientChannel channel )
		{
			if( dvUser != null )
			{
				request.Headers.Add( MessageHeader.CreateHeader( "dvuser", "zalviro.dal.service", dvUser ) );
			}
			if( cnxID != null )
			{
				request.Headers.Add( MessageHeader.CreateHeader( "cnxid", "zalviro.dal.service", cnxID ) );
			}
			return null;
		}
		public void AfterReceiveReply( ref System.ServiceModel.Channels.Message reply, object correlationState ) { }
	}

	public class ZalviRoAuthentBehavior : IEndpointBehavior
	{
		string dvUser;
		string cnxID;

		public ZalviRoAuthentBehavior() { }
		public ZalviRoAuthentBehavior( string _dvUser, string _cnxID )
		{
			dvUser = _dvUser;
			cnxID = _cnxID;
		}

		public void AddBindingParameters( ServiceEndpoint endpoint, BindingParameterCollection bindingParameters ) { }
		/// <summary>
		/// Each client runtime gets its own inspector that holds this behavior's two values.
		/// </summary>
		public void ApplyClientBehavior( ServiceEndpoint endpoint, System.ServiceModel.Dispatcher.ClientRuntime clientRuntime )
		{
			ZalviRoAuthentClientMessageInspector inspector = new ZalviRoAuthentClientMessageInspector( dvUser, cnxID );
			clientRuntime.MessageInspectors.Add( inspector );
		}
		/// <summary>
		/// The service side installs a dispatch inspector that needs no values, so a behavior
		/// created with the parameterless constructor also works there.
		/// </summary>
		public void ApplyDispatchBehavior( ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher )
		{
			ZalviRoAuthentDispatchMessageInspector inspector = new ZalviRoAuthentDispatchMessageInspector();
			endpointDispatcher.DispatchRuntime.MessageInspectors.Add( inspector );
		}
		public void Validate( ServiceEndpoint endpoint ) { }
	}
}
