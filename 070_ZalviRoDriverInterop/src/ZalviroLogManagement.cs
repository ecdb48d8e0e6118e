/*
 * Sends scheduler information and error events from COM clients to the driver service's log
 * endpoint over net.tcp on the loopback address. Each logging method reads m_bConnected and, when
 * it is false, builds and opens the channel through CheckConnection before forwarding its
 * arguments to the proxy. Any exception, and any Faulted event on the channel, clears
 * m_bConnected. The next call then releases the old proxy and factory through Dispose and connects
 * again.
 */
using System;
using System.Runtime.InteropServices;
using System.Reflection;
using ZalviRo.Core;
using ZalviRo.Core.Exceptions;
using ZalviRo.Driver.WCF;
using System.ServiceModel;

namespace ZalviRo.Driver.Interop
{
    /// <summary>
    /// COM clients reach the local log endpoint through this class. The channel opens on the first
    /// logging call and is reused afterwards, until a call fails.
    /// </summary>
    [ComVisible(true)]
    [Guid("24D08529-C469-45E7-92E5-7A62B051317C")]
    public class ZalviroLogManagement : ZalviRoDriverInteropDisposableBase, IZalviRoLogManagement
    {
        /// <summary>
        /// Holds the factory that made the current proxy. OpenChannel may swap it for a fresh one
        /// between tries, and Dispose closes whichever one is left.
        /// </summary>
        private ChannelFactory<IZalviRoLogManager> m_tcpFactory = null;
        private IZalviRoLogManager m_tcpProxy = null;
        /// <summary>
        /// True only between a successful CheckConnection and the next failed call, fault or
        /// Dispose. Every logging call reads it to decide whether to reconnect.
        /// </summary>
        protected bool m_bConnected = false;

        protected void CheckConnection()
        {
            m_bConnected = false;
            // A proxy left over from an earlier connection is closed first. This goes through the
            // override below, which also sets the base class's disposed flag.
            if (m_tcpProxy != null)
                Dispose();

            try
            {
                //Instantiate a WCF client
                var binding = new NetTcpBinding() { MaxReceivedMessageSize = int.MaxValue, SendTimeout = Common.ReadNetworkTimeout() };
                // The menu builder and OAuth2 classes read their port with this same call and
                // differ only in the address path. The send timeout set above also bounds
                // OpenChannel's retries: at 20 seconds with 3-second tries, about seven openings
                // are made before a TimeoutException.
                var port = ZalviRo.Driver.WCF.UserManagementService.ReadZalviRoLogPort(true);
                EndpointAddress endpointAddress = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/ZalviRoLog", port.Value));
                m_tcpFactory = new ChannelFactory<IZalviRoLogManager>(binding, endpointAddress);
                m_tcpProxy = Common.OpenChannel(ref m_tcpFactory);
                ((ICommunicationObject)m_tcpProxy).Faulted += delegate { m_bConnected = false; };

            }
            catch (Exception e)
            {
                // A failure while reading the port, building the factory or opening leaves
                // m_bConnected false. Disposing here releases whatever was already set before the
                // wrapped exception reaches the caller.
                Dispose();
                throw new Exception("An exception occured when connecting to the AlreTia DAL Service", e);
            }

            m_bConnected = true;

        }

        /// <summary>
        /// Logs an information
        /// </summary>
        public void LogSchedulerInfo(string sourceItem, int eventID)
        {
            try
            {

                // With tracing off, the using statement gets null and disposes nothing. Otherwise
                // the TraceCurrentMethod for "ZalviroLogManagement.LogSchedulerInfo()" covers both
                // the connect and the remote call, and is disposed whether the call returns or
                // throws.
                using (Common.TraceCallMode == TraceCallMode.Zero ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    m_tcpProxy.LogSchedulerInfo(sourceItem, eventID);
                }
            }
            catch (Exception e)
            {
                // This is cleared for every failure, not only for connection failures, so an error
                // raised by the service also makes the next call rebuild the channel.
                m_bConnected = false;
                string err = e.Message;
                // Rethrown with the callee prefix, e.g. "ZalviroLogManagement.LogSchedulerInfo(),
                // " followed by the original message. A connection failure arrives here already
                // wrapped once.
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        /// <summary>
        /// Logs an error
        /// </summary>
        public void LogSchedulerError(string sourceItem, int eventID, string errMessage)
        {
            try
            {

                using (Common.TraceCallMode == TraceCallMode.Zero ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // Follows the same flow as LogSchedulerInfo, with errMessage passed through
                    // unchanged.
                    m_tcpProxy.LogSchedulerError(sourceItem, eventID, errMessage);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                string err = e.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        /// <summary>
        /// Closes the channel factory, releases the proxy and marks the object as disposed.
        /// </summary>
        public override void Dispose()
        {
            // CheckConnection also calls this before a reconnect and from its catch, so it runs
            // with whatever fields a failed connect left set.
            using (Common.TraceCallMode == TraceCallMode.Zero ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
            {
                if (m_tcpProxy != null)
                {
                    if (m_tcpFactory != null)
                    {
                        try
                        {
                            // If Close throws a CommunicationException or TimeoutException, the
                            // factory is aborted instead. Any other exception leaves this method
                            // with the fields still set.
                            m_tcpFactory.Close();
                        }
                        catch (CommunicationException)
                        {
                            m_tcpFactory.Abort();
                        }
                        catch (TimeoutException)
                        {
                            m_tcpFactory.Abort();
                        }
                        m_tcpFactory = null;
                    }
                    m_tcpProxy = null;
                }
                m_bConnected = false;
                // Sets the base flag, so the finalizer writes no trace about an undisposed
                // instance.
                base.Dispose();
            }
        }
    }
}
