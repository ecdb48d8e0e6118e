/*
 * Wraps a WCF net.tcp client for the local secure UsersGroups service so COM callers can read and
 * change which users belong to which groups. InitConnection or the public CheckConnection opens a
 * channel into m_channelFactory and m_proxy; otherwise each operation calls the protected
 * CheckConnection itself when no channel is up or the current one has faulted. Every operation
 * marks the object disconnected when it fails, so the next call builds a fresh channel, and
 * rethrows the error with the method and class name in front. Dispose tears the channel down and
 * is also used to clear the old channel before reconnecting.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;

using ZalviRo.Core.Exceptions;

using ZalviRo.Driver.Service;
using ZalviRo.Driver.WCF;
using ZalviRo.Driver.WCF.Secure;
using System.ServiceModel.Description;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// The fixed Guid is the COM class ID; the disposable base class is extended by the Dispose
    /// override below.
    /// </summary>
    [ComVisible(true)]
    [Guid("31DB57FD-F229-495C-8501-F5A738651B73")]
    public class ZalviroUsersGroupsManagement : ZalviRoDriverInteropDisposableBase, IUsersGroupsManagement 
    {
        /// <summary>
        /// The factory owns the channel in m_proxy. Closing or aborting the factory also ends
        /// that channel, so the two are always reset together in Dispose.
        /// </summary>
        private ChannelFactory<ZalviRo.Driver.WCF.Secure.IUsersGroups> m_channelFactory = null;
        /// <summary>
        /// Typed channel to the service, set from Common.OpenChannel on connect and cleared by
        /// Dispose; every operation calls the service only through this field.
        /// </summary>
        private ZalviRo.Driver.WCF.Secure.IUsersGroups m_proxy = null;
        /// <summary>
        /// Set true at the end of a successful connect and false by Dispose or any failed
        /// operation; operations test it first, so while it is false m_proxy is never cast or
        /// checked for a fault.
        /// </summary>
        protected bool m_bConnected = false;
        // the user InitConnection connected as, kept when a faulted channel is made again
        ZalviRo.Driver.Service.ZalviRoAuthentBehavior m_authBehavior;
                
        #region IUsersGroupsManagement Members

        /// <summary>
        /// dvUser is not used. This overload clears any authentication stored by InitConnection, so
        /// both this channel and later lazy reconnects go without an authentication behaviour.
        /// </summary>
        public void CheckConnection(string dvUser)
        {
            m_bConnected = false;
            m_authBehavior = null;

            // Drops any existing channel first; Dispose also sets m_bConnected false and calls the
            // base Dispose.
            if (m_proxy != null)
                Dispose();

            try
            {
                // MaxReceivedMessageSize is raised from the binding's 64 KB default so large
                // result arrays are not rejected; the send timeout comes from the shared network
                // setting.
                NetTcpBinding netTcpBinding = new NetTcpBinding
                {
                    MaxReceivedMessageSize = int.MaxValue,
                    SendTimeout = Common.ReadNetworkTimeout()
                };
                int? port = UserManagementService.ReadZalviRoLogPort(true);                 
                EndpointAddress address = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/UsersGroups", port.Value));
                m_channelFactory = new ChannelFactory<ZalviRo.Driver.WCF.Secure.IUsersGroups>(netTcpBinding, address);
                // The factory is passed by ref, so OpenChannel may replace the instance stored in
                // the field.
                m_proxy = Common.OpenChannel(ref m_channelFactory);
            }
            catch (Exception e)
            {
                // Resets state through Dispose, then rethrows the cause wrapped in
                // ZalviRoDriverException; m_bConnected stays false.
                Dispose();

                throw new ZalviRoDriverException("An exception occured when connecting to the Sample Suite DAL Service", e);
            }

            // Reached only when the channel opened without an exception.
            m_bConnected = true;
        }

        /// <summary>
        /// Used by every operation to connect lazily. It adds the authentication behaviour of an
        /// earlier InitConnection only.
        /// </summary>
        protected void CheckConnection()
        {
            m_bConnected = false;

            if (m_proxy != null)
                Dispose();

            try
            {
                NetTcpBinding netTcpBinding = new NetTcpBinding
                {
                    MaxReceivedMessageSize = int.MaxValue,
                    SendTimeout = Common.ReadNetworkTimeout()
                };
                int? port = UserManagementService.ReadZalviRoLogPort(true);
                EndpointAddress address = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/UsersGroups", port.Value));
                m_channelFactory = new ChannelFactory<ZalviRo.Driver.WCF.Secure.IUsersGroups>(netTcpBinding, address);
                // The stored behaviour must be added before the channel opens, because the
                // factory's endpoint description is fixed once it opens; without it a reconnect
                // after InitConnection would reach the service without the user and connection ID
                // given there.
                if (m_authBehavior != null) m_channelFactory.Endpoint.Behaviors.Add(m_authBehavior);
                m_proxy = Common.OpenChannel(ref m_channelFactory);
            }
            catch (Exception e)
            {
                Dispose();

                throw new ZalviRoDriverException("An exception occured when connecting to the Sample Suite DAL Service", e);
            }

            m_bConnected = true;
        }

        /// <summary>
        /// Connects as dvUser with connection ID cnxId by attaching a ZalviRoAuthentBehavior built
        /// from them; call it before any operation, otherwise the lazy connect runs without this
        /// behaviour.
        /// </summary>
        public void InitConnection(string dvUser, string cnxId)
        {
            m_bConnected = false;

            if (m_proxy != null)
                Dispose();

            try
            {
                NetTcpBinding netTcpBinding = new NetTcpBinding
                {
                    MaxReceivedMessageSize = int.MaxValue,
                    SendTimeout = Common.ReadNetworkTimeout()
                };
                int? port = UserManagementService.ReadZalviRoLogPort(true);
                EndpointAddress address = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/UsersGroups", port.Value));
                m_channelFactory = new ChannelFactory<ZalviRo.Driver.WCF.Secure.IUsersGroups>(netTcpBinding, address);
                ZalviRoAuthentBehavior authent = new ZalviRoAuthentBehavior(dvUser, cnxId);
                m_channelFactory.Endpoint.Behaviors.Add(authent);
                // Saved before OpenChannel runs and not cleared by Dispose, so even if opening
                // fails here, the next lazy reconnect still uses this user and connection ID.
                m_authBehavior = authent;
                m_proxy = Common.OpenChannel(ref m_channelFactory);
            }
            catch (Exception e)
            {
                Dispose();

                throw new ZalviRoDriverException("An exception occured when connecting to the Sample Suite DAL Service", e);
            }

            m_bConnected = true;
        }
        
        /// <summary>
        /// Returns the service's group names for userName in company, passed through unchanged.
        /// </summary>
        public string[] GetUserGroups(string company, string userName)
        {
            try
            {
                // When tracing is off the using statement gets null, which C# allows and simply
                // skips disposing; otherwise the tracer covers the whole call, reconnect included.
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    // Short-circuit order matters: when m_bConnected is false m_proxy may be null,
                    // so the faulted-state cast is only reached on a connected object. A faulted
                    // WCF channel cannot be reused, so it is rebuilt.
                    if (!m_bConnected || ((ICommunicationObject)m_proxy).State == CommunicationState.Faulted)
                        CheckConnection();

                    return m_proxy.GetUserGroups(company, userName);
                }
            }
            catch (Exception e)
            {
                // Any failure, including a ZalviRoDriverException from CheckConnection, marks the
                // object disconnected so the next call reconnects; the error is rethrown as a
                // plain Exception whose message starts with the callee string and which keeps e as
                // InnerException.
                m_bConnected = false;
                string message = e.Message;

                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Same connect, trace and failure handling as GetUserGroups; returns the members of
        /// groupName.
        /// </summary>
        public string[] GetGroupUsers(string company, string groupName)
        {
            try
            {                
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected || ((ICommunicationObject)m_proxy).State == CommunicationState.Faulted)
                        CheckConnection();

                    return m_proxy.GetGroupUsers(company, groupName);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                string message = e.Message;

                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Copies each service link into an interop ZalviRoUserGroupLnk in the order the service
        /// returns them; an empty service array gives an empty result, and a null one makes the
        /// foreach throw, which is rewrapped below.
        /// </summary>
        public IZalviRoUserGroupLnk[] GetAllUserGroupLinks(string company)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected || ((ICommunicationObject)m_proxy).State == CommunicationState.Faulted)
                        CheckConnection();

                    List<ZalviRo.Driver.Interop.Secure.ZalviRoUserGroupLnk> links = new List<ZalviRo.Driver.Interop.Secure.ZalviRoUserGroupLnk>();
                    ZalviRoUserGroupLnk_wcf[] linksAsArray = m_proxy.GetAllUserGroupLinks(company);

                    foreach (ZalviRo.Driver.WCF.Secure.ZalviRoUserGroupLnk_wcf link in linksAsArray)
                    {
                        links.Add(new ZalviRo.Driver.Interop.Secure.ZalviRoUserGroupLnk(link.Company, link.UserID, link.GroupName));
                    }

                    return links.ToArray();
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                string message = e.Message;

                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Fetches the same data as GetAllUserGroupLinks, through the same service call, and
        /// differs only in sorting the result.
        /// </summary>
        public IZalviRoUserGroupLnk[] GetAllGroupUserLinks(string company)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected || ((ICommunicationObject)m_proxy).State == CommunicationState.Faulted)
                        CheckConnection();

                    List<ZalviRo.Driver.Interop.Secure.ZalviRoUserGroupLnk> links = new List<ZalviRo.Driver.Interop.Secure.ZalviRoUserGroupLnk>();
                    ZalviRoUserGroupLnk_wcf[] linksAsArray = m_proxy.GetAllUserGroupLinks(company);

                    foreach (ZalviRo.Driver.WCF.Secure.ZalviRoUserGroupLnk_wcf link in linksAsArray)
                    {
                        links.Add(new ZalviRo.Driver.Interop.Secure.ZalviRoUserGroupLnk(link.Company, link.UserID, link.GroupName));
                    }

                    // OrderBy is stable, so links with equal UserID keep the service order: (u2,
                    // g1), (u1, g2), (u1, g3) come back as (u1, g2), (u1, g3), (u2, g1). Strings
                    // compare with the default culture-aware comparer.
                    return links.OrderBy(l => l.UserID).ToArray();
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                string message = e.Message;

                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Sends one add request; nothing is returned, so a failure only shows as the rethrown
        /// exception.
        /// </summary>
        public void AddUserToGroup(string company, string groupName, string userName)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected || ((ICommunicationObject)m_proxy).State == CommunicationState.Faulted)
                        CheckConnection();

                    m_proxy.AddUserToGroup(company, groupName, userName);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                string message = e.Message;

                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Passes the service's bool result through unchanged; connect and error handling match the
        /// other operations.
        /// </summary>
        public bool RemoveUserFromGroup(string company, string groupName, string userName)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected || ((ICommunicationObject)m_proxy).State == CommunicationState.Faulted)
                        CheckConnection();

                    return m_proxy.RemoveUserFromGroup(company, groupName, userName);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                string message = e.Message;

                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Passes the whole groups array to the service in one call; the array is not checked or
        /// copied here, so null or duplicate names reach the service as given.
        /// </summary>
        public void SetUserGroups(string company, string userName, string[] groups)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected || ((ICommunicationObject)m_proxy).State == CommunicationState.Faulted)
                        CheckConnection();

                    m_proxy.SetUserGroups(company, userName, groups);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                string message = e.Message;

                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        /// <summary>
        /// Mirror of SetUserGroups for one group: the users array goes to the service in a single
        /// call, unchecked.
        /// </summary>
        public void SetGroupUsers(string company, string groupName, string[] users)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected || ((ICommunicationObject)m_proxy).State == CommunicationState.Faulted)
                        CheckConnection();

                    m_proxy.SetGroupUsers(company, groupName, users);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                string message = e.Message;

                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Used both as final cleanup and, by every connect method, to clear the previous channel;
        /// it leaves m_authBehavior in place.
        /// </summary>
        public override void Dispose()
        {
            using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
            {
                // Nothing is closed when m_proxy is null; only the flag reset and base Dispose
                // below run.
                if (m_proxy != null)
                {
                    if (m_channelFactory != null)
                    {
                        try
                        {
                            // Close waits for a graceful shutdown; if it fails with a
                            // communication error or times out, Abort ends the factory at once so
                            // Dispose finishes. Other exception types are not caught and leave the
                            // fields set.
                            m_channelFactory.Close();
                        }
                        catch (CommunicationException)
                        {
                            m_channelFactory.Abort();
                        }
                        catch (System.TimeoutException)
                        {
                            m_channelFactory.Abort();
                        }

                        // Both fields are cleared so a later connect builds new objects and
                        // operations see no stale proxy.
                        m_channelFactory = null;
                    }

                    m_proxy = null;
                }

                // Reset even when nothing was open, so the next operation always reconnects.
                m_bConnected = false;
                base.Dispose();
            }
        }
        
        #endregion           


    }
}
