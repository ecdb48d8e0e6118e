/*
 * Owns one duplex WCF channel to the upload service and tracks which server events it is
 * subscribed to. CheckConnection is the entry point: it probes an existing proxy with Ping and
 * discards it on failure. If no proxy remains, it builds a new channel over a named pipe, or over
 * net.tcp when the NetTcpAddress app setting is present. It then subscribes when the requested
 * event set differs from the current one. Server callbacks come in through
 * IUploadEvents.OnServerEvent and are passed on to the OnServerEvent event. Dispose unsubscribes,
 * disposes the factory and resets state so that CheckConnection can reconnect.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace ZalviRo.Google.BigQuery.Client.Upload.WCF.Interop {
    public delegate void ServerEventHandler(object sender, UploadEventsArgs e);

    /// <summary>
    /// Callbacks are not marshalled to a synchronization context, so OnServerEvent handlers run on
    /// a WCF thread; Single concurrency delivers one callback at a time.
    /// </summary>
    [CallbackBehavior(UseSynchronizationContext = false, ConcurrencyMode = ConcurrencyMode.Single)]
    internal class WCFClient: IUploadEvents, IDisposable {
    
        #region Private Data

        private string pipeString;
        /// <summary>
        /// The event set the server last accepted. It is reset to Nothing whenever the channel is
        /// torn down, so the next CheckConnection subscribes again.
        /// </summary>
        private SubscribeTo subscribedEvents;
        /// <summary>
        /// Creates the Proxy channel; disposing it closes that channel.
        /// </summary>
        private DuplexChannelFactory<IUploadService> pipeFactory;

        #endregion Private Data

        #region Public Interface

        public IUploadService Proxy { get; private set; }

        public event ServerEventHandler OnServerEvent;

        public WCFClient(string pipeString) {
            this.pipeString = pipeString;
        }

        /// <summary>
        /// Always throws: it flattens the fault into a plain Exception whose text is the trimmed
        /// type name, a colon, then the message.
        /// </summary>
        public static void HandleServerFaultException(FaultException<ServerFault> ex) {
            throw new Exception(ex.Detail.ExceptionTypeFullName.Trim() + ": " + ex.Detail.Message);
        }

        /// <summary>
        /// Example: a call with Everything after an earlier call with Nothing pings and reuses the
        /// existing proxy, then sends SubscribeClient for Everything.
        /// </summary>
        public IUploadService CheckConnection(SubscribeTo eventsToSubscribeTo = SubscribeTo.Everything) {
            if (Proxy != null) {
                try {
                    // Used as a liveness probe; any exception means the channel is unusable.
                    Proxy.Ping(null);
                }
                catch (Exception) {
                    // On a failed probe the whole channel is dropped and the subscription is
                    // cleared, so the code below rebuilds the channel and subscribes again.
                    this.subscribedEvents = SubscribeTo.Nothing;
                    Dispose();
                    Proxy = null;
                }
            }
            if (Proxy == null) {
                try {
                    var pipeBinding = new NetNamedPipeBinding();
                    // Sends may take up to three and a half minutes for long uploads. The receive
                    // timeout must not fault the idle channel that server callbacks arrive on.
                    pipeBinding.ReceiveTimeout = TimeSpan.MaxValue;
                    pipeBinding.SendTimeout    = new TimeSpan(0,3,30);
                    pipeBinding.MaxReceivedMessageSize = Int32.MaxValue;
                    var pipeEndpointAddress = new EndpointAddress("net.pipe://localhost/CallaTia" + (String.IsNullOrEmpty(pipeString) ? String.Empty : "_" + pipeString)); 
                    // Wraps this object so that server callbacks on the duplex channel reach
                    // IUploadEvents.OnServerEvent.
                    var context = new InstanceContext(this);
                    // appSettings NetTcpAddress (e.g. net.tcp://127.0.0.1:23456) picks net.tcp, which
                    // the service offers where named pipes can't be hosted (Mono).
                    string tcpAddress = System.Configuration.ConfigurationManager.AppSettings["NetTcpAddress"];
                    if (!String.IsNullOrEmpty(tcpAddress)) {
                        // The TCP binding has no security but copies the pipe binding's timeouts
                        // and message size limit.
                        var tcpBinding = new NetTcpBinding(SecurityMode.None);
                        tcpBinding.ReceiveTimeout = pipeBinding.ReceiveTimeout;
                        tcpBinding.SendTimeout = pipeBinding.SendTimeout;
                        tcpBinding.MaxReceivedMessageSize = Int32.MaxValue;
                        pipeFactory = new DuplexChannelFactory<IUploadService>(context, tcpBinding, new EndpointAddress(tcpAddress));
                    }
                    else
                    pipeFactory = new DuplexChannelFactory<IUploadService>(context, pipeBinding, pipeEndpointAddress);
                    // Creating the channel does not contact the server, so connection errors first
                    // show up on the first call made through Proxy.
                    Proxy = pipeFactory.CreateChannel();
                }
                catch (Exception) {
                    Dispose();
                    throw;
                }
                
            }
            // A subscription is sent only when the requested set changes. On a fault,
            // subscribedEvents stays as it was, so the next call tries again, and the fault is
            // rethrown as a plain Exception.
            if (eventsToSubscribeTo != this.subscribedEvents) { 
                try {
                    Proxy.SubscribeClient(new SubscribeClientRequest(SubscribeTo.Everything) { What = eventsToSubscribeTo });
                    this.subscribedEvents = eventsToSubscribeTo;
                }
                catch (FaultException<ServerFault> ex) {
                    HandleServerFaultException(ex);
                }
            }
            return Proxy;
        }

        /// <summary>
        /// Explicit implementation of the callback contract; it raises OnServerEvent with this
        /// client as the sender and does nothing when no handler is attached.
        /// </summary>
        void IUploadEvents.OnServerEvent(UploadEventsArgs args) {
            if (OnServerEvent != null) {
                OnServerEvent(this, args);
            }
        }
        #endregion Public Interface

        /// <summary>
        /// Does nothing when there is no proxy. Unsubscribe and factory errors are swallowed
        /// because the channel may already be broken. Afterwards the client is back in its fresh
        /// state.
        /// </summary>
        public void Dispose() {
            if (Proxy != null) {
                try {
                    Proxy.UnsubscribeClient(new UnsubscribeClientRequest(SubscribeTo.Everything) {
                            What = SubscribeTo.Everything
                        }
                    );
                }
                catch (Exception) {
                    // Nobody cares.
                }
                if (pipeFactory != null) {
                    var proxy = (IDisposable) pipeFactory;
                    try {
                        if (proxy != null) {
                            proxy.Dispose();
                        }
                    }
                    catch (Exception) {
                        // Cleaning up anyway.
                    }
                    pipeFactory = null;
                }
                // A null Proxy makes the next CheckConnection build a new channel instead of
                // probing this one.
                Proxy = null;
                this.subscribedEvents = SubscribeTo.Nothing;
            }
            
        }
    }
}
