using System;
using System.ServiceModel;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF.Interop
{
	/// <summary>
	/// COM-side event signature. The argument is an UploadEventArgs passed as object.
	/// </summary>
	public delegate void ServerEventDelegate(object args);

	public delegate void ServerEventHandler(object sender, UploadEventsArgs e);

	/// <summary>
	/// Callbacks run on WCF threads, not the caller's synchronisation context, and one at a time.
	/// </summary>
	[CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Single)]
	internal class WCFClient : ZalviRo.Google.BigQuery.Client.Upload.WCF.IUploadEvents, IDisposable
	{
		private string pipeString;
		private ZalviRo.Google.BigQuery.Client.Upload.WCF.SubscribeTo subscribedEvents;
		private DuplexChannelFactory<ZalviRo.Google.BigQuery.Client.Upload.WCF.IUploadService> pipeFactory;

		public ZalviRo.Google.BigQuery.Client.Upload.WCF.IUploadService Proxy { get; private set; }

		public event ServerEventHandler OnServerEvent;

		public WCFClient(string pipeString)
		{
			this.pipeString = pipeString;
		}

		/// <summary>
		/// Always throws. It turns a server fault into a plain Exception whose message is
		/// "TypeFullName: Message".
		/// </summary>
		public static void HandleServerFaultException(FaultException<ServerFault> ex)
		{
			throw new Exception(ex.Detail.ExceptionTypeFullName.Trim() + ": " + ex.Detail.Message);
		}

		/// <summary>
		/// Returns a working proxy, creating it when there is none or when a ping fails. It
		/// subscribes again whenever the requested events differ from the last ones recorded.
		/// </summary>
		public ZalviRo.Google.BigQuery.Client.Upload.WCF.IUploadService CheckConnection(ZalviRo.Google.BigQuery.Client.Upload.WCF.SubscribeTo eventsToSubscribeTo = ZalviRo.Google.BigQuery.Client.Upload.WCF.SubscribeTo.All)
		{
			// if has connection then test connection by ping, and on exception release connection
			if (Proxy != null)
			{
				try
				{
					Proxy.Ping(null);
				}
				catch (Exception)
				{
					// Dispose only resets state when Proxy is set, so this ensures the
					// subscription is redone on the new channel.
					subscribedEvents = ZalviRo.Google.BigQuery.Client.Upload.WCF.SubscribeTo.Nothing;
					Dispose();
					Proxy = null;
				}
			}
			if (Proxy == null)
			{
				try
				{
					NetNamedPipeBinding binding = new NetNamedPipeBinding();
					// Server callbacks may arrive long after the last call, so the receive
					// timeout must not fault the idle channel.
					binding.ReceiveTimeout = TimeSpan.MaxValue;
					binding.SendTimeout = new TimeSpan(0, 3, 30);
					binding.MaxReceivedMessageSize = int.MaxValue;
					// Empty pipeString uses the base pipe name; otherwise "_" plus the suffix is
					// appended, so "A" gives ".../CallaTia_A".
					EndpointAddress epAddress = new EndpointAddress("net.pipe://localhost/CallaTia" + (string.IsNullOrEmpty(pipeString) ? string.Empty : "_" + pipeString));
					InstanceContext instanceContext = new InstanceContext(this);
					// appSettings NetTcpAddress (e.g. net.tcp://127.0.0.1:23456) picks net.tcp, as the
					// service and PingCallaTia do where named pipes can't be hosted (Mono).
					string tcpAddress = System.Configuration.ConfigurationManager.AppSettings["NetTcpAddress"];
					if (!string.IsNullOrEmpty(tcpAddress))
					{
						var tcpBinding = new NetTcpBinding(SecurityMode.None) { ReceiveTimeout = binding.ReceiveTimeout, SendTimeout = binding.SendTimeout, MaxReceivedMessageSize = int.MaxValue };
						pipeFactory = new DuplexChannelFactory<ZalviRo.Google.BigQuery.Client.Upload.WCF.IUploadService>(instanceContext, tcpBinding, new EndpointAddress(tcpAddress));
					}
					else
					pipeFactory = new DuplexChannelFactory<ZalviRo.Google.BigQuery.Client.Upload.WCF.IUploadService>(instanceContext, binding, epAddress);
					// Mono's duplex channel hands a call only the messages its operation names and drops a
					// fault sent under its fault contract's action (the call then waits out SendTimeout):
					// name those faults too, before the reply (Mono's formatter reads the last one), so the
					// ServerFault reaches the caller.
					if (Type.GetType("Mono.Runtime") != null)
						foreach (var op in pipeFactory.Endpoint.Contract.Operations)
							foreach (var fault in op.Faults)
								op.Messages.Insert(1, new System.ServiceModel.Description.MessageDescription(fault.Action, System.ServiceModel.Description.MessageDirection.Output));
					Proxy = pipeFactory.CreateChannel();
				}
				catch (Exception)
				{
					Dispose();
					throw;
				}
			}
			if (eventsToSubscribeTo != this.subscribedEvents)
			{
				try
				{
					// The What initializer replaces the constructor value, so only
					// eventsToSubscribeTo is requested.
					Proxy.SubscribeClient(new SubscribeClientRequest(ZalviRo.Google.BigQuery.Client.Upload.WCF.SubscribeTo.All)
					{
						What = eventsToSubscribeTo,
					});
					// Recorded only after the server accepts, so a failed subscribe is retried on
					// the next check.
					this.subscribedEvents = eventsToSubscribeTo;
				}
				catch (FaultException<ServerFault> ex)
				{
					HandleServerFaultException(ex);
				}
			}
			return Proxy;
		}

		void ZalviRo.Google.BigQuery.Client.Upload.WCF.IUploadEvents.OnServerEvent(UploadEventsArgs args)
		{
			if (OnServerEvent != null)
			{
				OnServerEvent(this, args);
			}
		}

		/// <summary>
		/// Best-effort teardown: unsubscribe and factory disposal errors are swallowed so a broken
		/// pipe never blocks cleanup. Afterwards CheckConnection builds a new channel.
		/// </summary>
		public void Dispose()
		{
			if (Proxy != null)
			{
				try
				{
					Proxy.UnsubscribeClient(new UnsubscribeClientRequest(ZalviRo.Google.BigQuery.Client.Upload.WCF.SubscribeTo.All) { What = ZalviRo.Google.BigQuery.Client.Upload.WCF.SubscribeTo.All });
				}
				catch (Exception)
				{
				}
				if (pipeFactory != null)
				{
					IDisposable pf = pipeFactory;
					try
					{
						pf?.Dispose();
					}
					catch (Exception)
					{
					}
					pipeFactory = null;
				}
				Proxy = null;
				subscribedEvents = ZalviRo.Google.BigQuery.Client.Upload.WCF.SubscribeTo.Nothing;
			}
		}
	}
}
