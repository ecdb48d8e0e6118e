/*
 * Lets COM clients ask the driver service's OAuth2 management endpoint to create the OAuth2 client
 * id for SSD. CheckConnection opens the channel lazily, with an endpoint behavior that carries the
 * current Windows user name and a newly made connection id. The connection is kept until a call
 * fails or the channel faults. Then m_bConnected goes false, and the next call disposes the old
 * channel and factory and connects again.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using ZalviRo.Core;
using ZalviRo.Core.Exceptions;
using ZalviRo.Driver.WCF.OAuth2;
using System.ServiceModel;
using ZalviRo.Driver.WCF;

namespace ZalviRo.Driver.Interop
{
    /// <summary>
    /// COM clients find this class by the fixed GUID below.
    /// </summary>
    [ComVisible(true)]
    [Guid("BAC1FCE8-C7B8-4A02-AFBD-1A241759D4F2")]
    public class ZalviroOAuth2Helper : ZalviRoDriverInteropDisposableBase, IOAuth2Helper
    {
        private ChannelFactory<IOAuth2Module> m_pipeFactory = null;
        protected IOAuth2Module m_pipeProxy = null;
        /// <summary>
        /// Cleared by any failed call or by the Faulted event. A false value makes
        /// CreateOAuth2ClientIDForSSD reconnect before it calls the service.
        /// </summary>
        protected bool m_bConnected = false;

        /// <summary>
        /// Opens the connection to the OAuth2 management service.
        /// </summary>
        protected void CheckConnection()
        {
            m_bConnected = false;
            if (m_pipeProxy != null)
                Dispose();

            try
            {
                //Instantiate a WCF client
                var binding = new NetTcpBinding() { MaxReceivedMessageSize = int.MaxValue, SendTimeout = Common.ReadNetworkTimeout() };
                var port = ZalviRo.Driver.WCF.UserManagementService.ReadZalviRoLogPort(true);
                EndpointAddress endpointAddress = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/OAuth2Management", port.Value));
                m_pipeFactory = new ChannelFactory<IOAuth2Module>(binding, endpointAddress);
                // the service names the caller from the dvuser header (else from net.tcp's Windows identity, which Mono's has not), and answers with the connection id
                m_pipeFactory.Endpoint.Behaviors.Add(new ZalviRo.Driver.Service.ZalviRoAuthentBehavior(System.Environment.UserName, Guid.NewGuid().ToString("N")));
                // OpenChannel builds each retry factory from m_pipeFactory.Endpoint, whose
                // Behaviors collection already holds the behavior added above, so every try sends
                // the same user name and id. The id is a new Guid in "N" format, which is 32 hex
                // digits without hyphens, so each reconnect gets a different one.
                m_pipeProxy = Common.OpenChannel(ref m_pipeFactory);
                ((ICommunicationObject)m_pipeProxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception e)
            {
                // Releases any proxy set before the failure and leaves m_bConnected false, so the
                // next call starts over.
                Dispose();
                throw new Exception("An exception occured when connecting to the AlreTia DAL Service", e);
            }

            // Reached only when the opening succeeded and the Faulted handler is attached.
            m_bConnected = true;

        }

        /// <summary>
        /// Creates the OAuth2 client id for SSD.
        /// </summary>
        public void CreateOAuth2ClientIDForSSD()
        {          
            try
            {

                using (Common.TraceCallMode == TraceCallMode.Zero ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    
                    // Takes no arguments; the service identifies the caller through the behavior's
                    // header. A failure here is wrapped by the catch below.
                    m_pipeProxy.CreateOAuth2ClientIDForSSD();
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                string err = e.Message;
                // The message gains the prefix "ZalviroOAuth2Helper.CreateOAuth2ClientIDForSSD(),
                // ".
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        /// <summary>
        /// Closes the channel factory, releases the proxy and marks the object as disposed.
        /// </summary>
        public override void Dispose()
        {
            using (Common.TraceCallMode == TraceCallMode.Zero ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
            {
                // Nothing is closed unless a proxy exists. After a reconnect, the factory closed
                // here is the one OpenChannel left in the field.
                if (m_pipeProxy != null)
                {
                    if (m_pipeFactory != null)
                    {
                        try
                        {
                            m_pipeFactory.Close();
                        }
                        catch (CommunicationException)
                        {
                            m_pipeFactory.Abort();
                        }
                        catch (TimeoutException)
                        {
                            m_pipeFactory.Abort();
                        }
                        m_pipeFactory = null;
                    }
                    m_pipeProxy = null;
                }
                m_bConnected = false;
                // Sets the base flag, so the finalizer writes no undisposed-object trace for this
                // instance.
                base.Dispose();
            }
        }
    }
}
