using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using ZalviRo.Driver.WCF.Secure;
using System.ServiceModel.Discovery;
using System.Net.NetworkInformation;
using ZalviRo.Driver.Service;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// User groups management class.
    /// </summary>
    [Guid("31DB57FD-F229-495C-8501-F5A738651B73")]
    [ComVisible(true)]
    public class ZalviroUsersGroupsManagement : IUsersGroupsManagement, IDisposable
    {
        //These objects are used to connect to the service using WCF and Named Pipe
        private ChannelFactory<IUsersGroups> m_pipeFactory = null;
        /// <summary>
        /// Created by CreateChannel and cleared by Dispose.
        /// </summary>
        private IUsersGroups m_pipeProxy = null;
        /// <summary>
        /// Set true only after a channel is created. The operations use it to decide whether to
        /// connect on demand.
        /// </summary>
        protected bool m_bConnected = false;

        /// <summary>
        /// Check connection to the service.
        /// </summary>
        /// <param name="dvUser">Name of the user who wants to connect to the service</param>
        public void CheckConnection(String dvUser)
        {
            // Cleared first so that a failed reconnect leaves the instance marked as not
            // connected.
            m_bConnected = false;

            if (m_pipeProxy != null)
            {
                //We are connected so we need to reconect
                Dispose();
            }

            try
            {
                //Connect using Named Pipe WCF
                NetNamedPipeBinding binding = new NetNamedPipeBinding();
                // Int32.MaxValue, the WCF upper limit, so large link lists are not rejected for
                // size.
                binding.MaxReceivedMessageSize = 2147483647;
                //We set a send timeout of 20 seconds.
                binding.SendTimeout = new TimeSpan(0, 0, 20);

                // A sub-address of the secure endpoint. It must match where the service hosts the
                // users-groups contract.
                EndpointAddress endpointAddress = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/UsersGroups");

                //ClassName to call, Binding to use and Address to connect
                m_pipeFactory = new ChannelFactory<IUsersGroups>(binding, endpointAddress);

                //We "launch" the object Proxy and return it
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                // Releases anything half-built before the error is wrapped.
                Dispose();

                // The original error is kept as the inner exception. Pipe failures usually appear
                // on the first call, because CreateChannel does not open the pipe.
                throw new ZalviRoDriverException("An exception occured when connecting to the Fabrikam DAL Service", ex);
            }


            m_bConnected = true;
        }

        /// <summary>
        /// Check connection to the service.
        /// </summary>
        protected void CheckConnection()
        {
            // Same sequence as the public overload but without a user name. The operations use it
            // to connect on demand.
            m_bConnected = false;

            if (m_pipeProxy != null)
            {
                //We are connected so we need to reconect
                Dispose();
            }

            try
            {
                //Connect using Named Pipe WCF
                NetNamedPipeBinding binding = new NetNamedPipeBinding();
                binding.MaxReceivedMessageSize = 2147483647;
                //We set a send timeout of 20 seconds.
                binding.SendTimeout = new TimeSpan(0, 0, 20);

                EndpointAddress endpointAddress = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/UsersGroups");

                //ClassName to call, Binding to use and Address to connect
                m_pipeFactory = new ChannelFactory<IUsersGroups>(binding, endpointAddress);

                //We "launch" the object Proxy and return it
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                // Leaves both fields null, so the next call will try to connect again.
                Dispose();

                throw new ZalviRoDriverException("An exception occured when connecting to the Fabrikam DAL Service", ex);
            }


            m_bConnected = true;
        }

        /// <summary>
        /// Check connection to the service.
        /// </summary>
        /// <param name="dvUser">User name (User that using DAL)</param>
        /// <param name="cnxId">appender user id Connection</param>
        public void InitConnection(String dvUser, String cnxId)
        {
            // Like CheckConnection, but it also attaches user name and connection id to each
            // message.
            m_bConnected = false;

            if (m_pipeProxy != null)
            {
                //We are connected so we need to reconect
                Dispose();
            }

            try
            {
                //Connect using Named Pipe WCF
                NetNamedPipeBinding binding = new NetNamedPipeBinding();
                binding.MaxReceivedMessageSize = 2147483647;
                //We set a send timeout of 20 seconds.
                binding.SendTimeout = new TimeSpan(0, 0, 20);

                EndpointAddress endpointAddress = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/UsersGroups");

                //ClassName to call, Binding to use and Address to connect
                m_pipeFactory = new ChannelFactory<IUsersGroups>(binding, endpointAddress);

                //We add the contract behavior credentials ended
                ZalviRoAuthentBehavior cnxBehavior = new ZalviRoAuthentBehavior(dvUser, cnxId);
                // The behavior must be added before CreateChannel, while the endpoint description
                // can still change.
                m_pipeFactory.Endpoint.Behaviors.Add(cnxBehavior);

                //We "launch" the object Proxy and return it
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                Dispose();

                throw new ZalviRoDriverException("An exception occured when connecting to the Fabrikam DAL Service", ex);
            }


            // Set only after a successful CreateChannel.
            m_bConnected = true;
        }

        /// <summary>
        /// Getting user groups by user ID.
        /// </summary>
        /// <param name="company">Company of the user.</param>
        /// <param name="userName">User ID.</param>
        /// <returns>List of the user groups.</returns>
        public String[] GetUserGroups(String company, String userName)
        {
            try
            {
                // Connects on demand without credentials when no connect method has succeeded yet.
                if (!m_bConnected)
                    CheckConnection();

                return m_pipeProxy.GetUserGroups(company, userName);
            }
            catch (Exception ex)
            {
                //We bufferize the exception message
                String strExceptionMessage = ex.Message;

                //We launch a new exception to the caller
                throw ex;
            }
        }

        /// <summary>
        /// Getting users of the specified group.
        /// </summary>
        /// <param name="company">Company of the group.</param>
        /// <param name="groupName">Group name.</param>
        /// <returns>List of the users of the group.</returns>
        public String[] GetGroupUsers(String company, String groupName)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                return m_pipeProxy.GetGroupUsers(company, groupName);
            }
            catch (Exception ex)
            {
                //We bufferize the exception message
                String strExceptionMessage = ex.Message;

                //We launch a new exception to the caller
                throw ex;
            }
        }

        /// <summary>
        /// Getting list of the user groups links.
        /// </summary>
        /// <param name="company">Company of the users groups.</param>
        /// <returns>List of the users and groups.</returns>
        public IZalviRoUserGroupLnk[] GetAllUserGroupLinks(String company)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                List<ZalviRoUserGroupLnk> lUserGroupsLinks = new List<ZalviRoUserGroupLnk>();

                // Converts the service's transfer objects into COM-visible ZalviRoUserGroupLnk
                // instances. The service's GroupName becomes GroupID.
                ZalviRo.Driver.WCF.Secure.ZalviRoUserGroupLnk_wcf[] lWCFLinks = m_pipeProxy.GetAllUserGroupLinks(company);
                
                // An empty reply gives an empty array; a null reply makes the foreach throw.
                foreach (ZalviRo.Driver.WCF.Secure.ZalviRoUserGroupLnk_wcf l in lWCFLinks)
                    lUserGroupsLinks.Add(new ZalviRoUserGroupLnk(l.Company, l.UserID, l.GroupName));
                
                // Order is whatever the service returned.
                return lUserGroupsLinks.ToArray();
            }
            catch (Exception ex)
            {
                //We bufferize the exception message
                String strExceptionMessage = ex.Message;

                //We launch a new exception to the caller
                throw ex;
            }
        }

        /// <summary>
        /// Getting list of the group user links.
        /// </summary>
        /// <param name="company">Company of the users groups.</param>
        /// <returns>List of the users and groups.</returns>
        public IZalviRoUserGroupLnk[] GetAllGroupUserLinks(String company)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                List<ZalviRoUserGroupLnk> lUserGroupsLinks = new List<ZalviRoUserGroupLnk>();

                // Same service call as GetAllUserGroupLinks; only the ordering differs.
                ZalviRo.Driver.WCF.Secure.ZalviRoUserGroupLnk_wcf[] lWCFLinks = m_pipeProxy.GetAllUserGroupLinks(company);

                foreach (ZalviRo.Driver.WCF.Secure.ZalviRoUserGroupLnk_wcf l in lWCFLinks)
                    lUserGroupsLinks.Add(new ZalviRoUserGroupLnk(l.Company, l.UserID, l.GroupName));


                // Sorted by UserID. OrderBy is stable, so links with the same user keep the
                // service's order. For example, (b,g1),(a,g2),(b,g3) becomes (a,g2),(b,g1),(b,g3).
                return lUserGroupsLinks.OrderBy(l => l.UserID).ToArray();
            }
            catch (Exception ex)
            {
                //We bufferize the exception message
                String strExceptionMessage = ex.Message;

                //We launch a new exception to the caller
                throw ex;
            }
        }

        /// <summary>
        /// Assign group to the specified user.
        /// </summary>
        /// <param name="company">Company of the user.</param>
        /// <param name="groupName">Group name to assign to the user.</param>
        /// <param name="userName">User name.</param>
        public void AddUserToGroup(String company, String groupName, String userName)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                m_pipeProxy.AddUserToGroup(company, groupName, userName);
            }
            catch (Exception ex)
            {
                //We bufferize the exception message
                String strExceptionMessage = ex.Message;

                //We launch a new exception to the caller
                throw ex;
            }
        }

        /// <summary>
        /// Remove user from the specified group.
        /// </summary>
        /// <param name="company">Company of the user.</param>
        /// <param name="groupName">Group to remove.</param>
        /// <param name="userName">User.</param>
        /// <returns>'true' if method success, 'false' otherwise.</returns>
        public bool RemoveUserFromGroup(String company, String groupName, String userName)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                return m_pipeProxy.RemoveUserFromGroup(company, groupName, userName);
            }
            catch (Exception ex)
            {
                //We bufferize the exception message
                String strExceptionMessage = ex.Message;

                //We launch a new exception to the caller
                throw ex;
            }
        }

        /// <summary>
        /// Set user groups for the specified user.
        /// </summary>
        /// <param name="company">Company of the user.</param>
        /// <param name="userName">User name.</param>
        /// <param name="groups">List of the groups that must be assigned to the user.</param>
        public void SetUserGroups(String company, String userName, String[] groups)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                // Passes the full group list for the user. The array goes to the service as given,
                // whether null or empty.
                m_pipeProxy.SetUserGroups(company, userName, groups);
            }
            catch (Exception ex)
            {
                //We bufferize the exception message
                String strExceptionMessage = ex.Message;

                //We launch a new exception to the caller
                throw ex;
            }
        }

        /// <summary>
        /// Set group users for the specified group.
        /// </summary>
        /// <param name="company">Company of the group.</param>
        /// <param name="groupName">Group name.</param>
        /// <param name="users">List of the users included in the group.</param>
        public void SetGroupUsers(String company, String groupName, String[] users)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                // Passes the full user list for the group. The array goes to the service as given.
                m_pipeProxy.SetGroupUsers(company, groupName, users);
            }
            catch (Exception ex)
            {
                //We bufferize the exception message
                String strExceptionMessage = ex.Message;

                //We launch a new exception to the caller
                throw ex;
            }
        }

        /// <summary>
        /// Close the Named Pipe connection between the controller and the client service
        /// </summary>
        public void Dispose()
        {
            // Does nothing when no proxy exists, so calling it again is harmless.
            if (m_pipeProxy != null)
            { 
                if (m_pipeFactory != null)
                {
                    // Attempts to cleanly shut down the channel that lets this interface communicate with the class
                    // If it fails and communication errors or timeout occurs, then we abort the process.
                    try {
                        // Closing the factory also closes the channels it created.
                        m_pipeFactory.Close(); }
                    catch (System.ServiceModel.CommunicationException) {
                        // A factory that fails to close cleanly is aborted so the pipe is still
                        // released. Exceptions of other types propagate.
                        m_pipeFactory.Abort(); }
                    catch (System.TimeoutException) {
                        m_pipeFactory.Abort(); }
                    // Both fields are nulled so the next connect builds a fresh factory.
                    m_pipeFactory = null;
                }

                m_pipeProxy = null;
            }
        }
    }
}
