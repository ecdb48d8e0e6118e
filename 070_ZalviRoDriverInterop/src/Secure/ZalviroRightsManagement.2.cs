namespace ZalviRo.Driver.Interop.Secure
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using System.Runtime.InteropServices;

    using ZalviRo.Driver.WCF.Secure;
    using ZalviRo.Driver.WCF;
    using ZalviRo.Driver.Service;

    /// <summary>
    /// COM class ZalviroRightsManagement implementing IRightsManagement interface
    /// It's the client for the WCF ZalviRoDriverService
    /// </summary>
    [Guid("92123375-3093-4711-95F7-B1DF92C3F850")]
    [ComVisible(true)]
    public class ZalviroRightsManagement : IRightsManagement, IDisposable
    {
        // Pipe specific variable
        private ChannelFactory<IRights> m_pipeFactory;
        /// <summary>
        /// Holds the channel created by the factory above. Dispose and the CheckConnection
        /// overloads use it being non-null as the sign that a channel exists and must be torn down
        /// first.
        /// </summary>
        private IRights m_pipeProxy;

        // Common
        protected bool m_bConnected;

        /// <summary>
        /// Check connection with server and create a communication channel if not exist (anonymous user)
        /// </summary>
        public void CheckConnection(string dvUser)
        {
            // Cleared before the rebuild so that if channel creation throws, the next operation
            // sees the flag false and tries again.
            m_bConnected = false;
            // Any existing factory is closed before a new one is built, so each instance holds at
            // most one open factory at a time.
            if (m_pipeProxy != null)
                Dispose();

            try
            {
                // The binding and address must be identical in all three setup methods, or the
                // operations will reach a different endpoint depending on which method connected
                // last.
                NetNamedPipeBinding Binding = new NetNamedPipeBinding();
                // Lifts the default receive limit so that large rights lists returned by the
                // service are not rejected.
                Binding.MaxReceivedMessageSize = Int32.MaxValue;
                // A send that does not complete within 20 seconds fails with a timeout, which
                // reaches the COM caller as an exception.
                Binding.SendTimeout = new TimeSpan(0, 0, 20);

                EndpointAddress Address = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/Rights");
                m_pipeFactory = new ChannelFactory<IRights>(Binding, Address);
                // CreateChannel does not open the pipe. Whether the service is reachable only
                // shows on the first operation call, so the flag set below does not prove the
                // service answered.
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch(Exception e)
            {
                // Releases a factory that may have been half built, leaving the fields null before
                // the wrapped exception is thrown.
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Fabrikam DAL Service", e);
            }

            // Only reached when channel creation succeeded. The operation methods skip
            // reconnection while this flag is true.
            m_bConnected = true;
        }

        /// <summary>
        /// Check connection with server and create a communication channel if not exist
        /// </summary>
        protected void CheckConnection()
        {
            // Used by every operation method when no connection is flagged. It builds a channel
            // without the authentication behavior, so a channel set up by InitConnection is never
            // replaced by it while the flag stays true.
            m_bConnected = false;
            if (m_pipeProxy != null)
                Dispose();

            try
            {
                NetNamedPipeBinding Binding = new NetNamedPipeBinding();
                Binding.MaxReceivedMessageSize = Int32.MaxValue;
                Binding.SendTimeout = new TimeSpan(0, 0, 20);

                EndpointAddress Address = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/Rights");
                m_pipeFactory = new ChannelFactory<IRights>(Binding, Address);
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (Exception e)
            {
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Fabrikam DAL Service", e);
            }

            m_bConnected = true;
        }

        /// <summary>
        /// Initialize the connection with defined Windows User for drivers access to database. 
        /// </summary>
        /// <param name="dvUser">Login of MSSQL user account used for asking driver</param>
        /// <param name="cnxId">Id of the MSSQL database or Oracle</param>
        public void InitConnection(string dvUser, string cnxId)
        {
            // Same setup as CheckConnection, except that the endpoint also carries an
            // authentication behavior.
            m_bConnected = false;
            if (m_pipeProxy != null)
                Dispose();

            try
            {
                NetNamedPipeBinding Binding = new NetNamedPipeBinding();
                Binding.MaxReceivedMessageSize = Int32.MaxValue;
                Binding.SendTimeout = new TimeSpan(0, 0, 20);

                EndpointAddress Address = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/Rights");
                m_pipeFactory = new ChannelFactory<IRights>(Binding, Address);

                // The behavior must be added before CreateChannel, because the factory's
                // description is fixed once it creates its first channel.
                ZalviRoAuthentBehavior zalviroEndpointBehavior = new ZalviRoAuthentBehavior(dvUser, cnxId);
                m_pipeFactory.Endpoint.Behaviors.Add(zalviroEndpointBehavior);
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (Exception e)
            {
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Fabrikam DAL Service", e);
            }

            m_bConnected = true;
        }

        /// <summary>
        /// Get the list of rights of system (standard and own company)
        /// </summary>
        /// <param name="company">Name of the company</param>
        public IZalviRoRightInfos[] GetAllRights(string company)
        {
            try
            {
                // Connects lazily on first use, without authentication. The flag is never reset
                // after a failed call, so a broken channel is reused until the caller reconnects
                // explicitly.
                if (!m_bConnected)
                    CheckConnection();

                List<ZalviRoRightInfos> collR = new List<ZalviRoRightInfos>();
                // A null array from the service would make the foreach throw
                // NullReferenceException. An empty array returns an empty array.
                ZalviRoRightInfos_wcf[] rights = m_pipeProxy.GetAllRights(company);

                foreach (ZalviRoRightInfos_wcf ri in rights)
                    collR.Add(new ZalviRoRightInfos(ri.RightID, ri.RightName, ri.Description, ri.ResourcesType, ri.ResourcesTypeStr));

                return collR.ToArray();
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                // Rethrowing with "throw e" resets the stack trace to this line. Callers see the
                // service or channel exception type unchanged.
                throw e;
            }
        }
        /// <summary>
        /// Get the infos for a given right
        /// </summary>
        /// <param name="company">Name of the company</param>
        public IZalviRoRightInfos GetRightInfos(string company, string rightName)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                ZalviRoRightInfos_wcf ri = m_pipeProxy.GetRightInfos(company, rightName);
                // A null result from the service throws NullReferenceException here instead of
                // returning null to the caller.
                return new ZalviRoRightInfos(ri.RightID, ri.RightName, ri.Description, ri.ResourcesType, ri.ResourcesTypeStr);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Ckeck if rightID exists for the company
        /// </summary>
        /// <param name="company">Name of the Company</param>
        /// <param name="rightID">RightID</param>
        public bool RightIDExists(string company, int rightID)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                return m_pipeProxy.RightIDExists(company, rightID);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Get the infos for a given right by ID
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="rightID">ID of the right</param>
        public IZalviRoRightInfos GetRightInfosByID(string company, int rightID)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                ZalviRoRightInfos_wcf ri = m_pipeProxy.GetRightInfosByID(company, rightID);
                // A null result from the service throws NullReferenceException here.
                return new ZalviRoRightInfos(ri.RightID, ri.RightName, ri.Description, ri.ResourcesType, ri.ResourcesTypeStr);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Add new right to company
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="rightName">Name of the right</param>
        /// <param name="action">Action flag of the right</param>
        /// <param name="resources">Resources flag of the right</param>
        public void AddNewRight(string company, string rightName, string action, string resources)
        {
           try
            {
                if (!m_bConnected)
                    CheckConnection();

                m_pipeProxy.AddNewRight(company, rightName, action, resources);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Restore previously deleted right
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="rightID">ID of deleted right</param>
        /// <param name="rightName">Name of the right</param>
        /// <param name="rightDesc">Right description</param>
        /// <param name="rightResType">Right resource type</param>
        public void RestoreRight(string company, int rightID, string rightName, string rightDesc, string rightResType)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                m_pipeProxy.RestoreRight(company, rightID, rightName, rightDesc, rightResType);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Get the list of all users rights of the company
        /// </summary>
        /// <param name="company">Name of the company</param>
        public IZalviRoRight[] GetAllUsersRights(string company)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                List<ZalviRoRight> collR = new List<ZalviRoRight>();
                ZalviRoRight_wcf[] rights = m_pipeProxy.GetAllUsersRights(company);

                foreach (ZalviRoRight_wcf right in rights)
                    collR.Add(new ZalviRoRight(right.RightID, right.RightName, right.Company, right.ItemID, right.Action, right.Resources, right.ResourcesStr));

                return collR.ToArray();
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Get the list of the user rights
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="user">Name of the user</param>
        public IZalviRoRight[] GetUserAllRights(string company, string user)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                List<ZalviRoRight> collR = new List<ZalviRoRight>();
                ZalviRoRight_wcf[] rights = m_pipeProxy.GetUserAllRights(company, user);

                foreach (ZalviRoRight_wcf right in rights)
                    collR.Add(new ZalviRoRight(right.RightID, right.RightName, right.Company, right.ItemID, right.Action, right.Resources, right.ResourcesStr));

                return collR.ToArray();
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Check if right defined for a user by rightID
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="user">Name of the user</param>
        /// <param name="rightID">ID of the right</param>
        public bool UserRightByIDIsDefined(string company, string user, int rightID)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                return m_pipeProxy.UserRightByIDIsDefined(company, user, rightID);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Get the right of a user by rightID
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="user">Name of the user</param>
        /// <param name="rightID">ID of the right</param>
        public IZalviRoRight GetUserRightByID(string company, string user, int rightID)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                ZalviRoRight_wcf right = m_pipeProxy.GetUserRightByID(company, user, rightID);

                // A null result from the service throws NullReferenceException here.
                return new ZalviRoRight(right.RightID, right.RightName, right.Company, right.ItemID, right.Action, right.Resources, right.ResourcesStr);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Get the right of a user
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="user">Name of the user</param>
        /// <param name="rightName">Name of the right</param>
        public IZalviRoRight GetUserRight(string company, string user, string rightName)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                ZalviRoRight_wcf right = m_pipeProxy.GetUserRight(company, user, rightName);

                // A null result from the service throws NullReferenceException here.
                return new ZalviRoRight(right.RightID, right.RightName, right.Company, right.ItemID, right.Action, right.Resources, right.ResourcesStr);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Set a right to the user by its name
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="user">Name of the user</param>
        /// <param name="rightName">Name of the right</param>
        /// <param name="rightAction">Action of the right</param>
        /// <param name="rightRessources">Ressources allowed of the right</param>
        public void SetUserRight(string company, string user, string rightName, string rightAction, string rightRessources)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                m_pipeProxy.SetUserRight(company, user, rightName, rightAction, rightRessources);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Set a right to the user by his ID
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="user">Name of the user</param>
        /// <param name="rightID">ID of the right</param>
        /// <param name="rightAction">Action of the right</param>
        /// <param name="rightRessources">Ressources allowed of the right</param>
        public void SetUserRightByID(string company, string user, int rightID, string rightAction, string rightRessources)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                m_pipeProxy.SetUserRightByID(company, user, rightID, rightAction, rightRessources);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Set a group of rights to the user
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="user">Name of the user</param>
        /// <param name="rights">Array of user rights</param>
        public void SetUserRights(string company, string user, IZalviRoRight[] rights)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                // Only RightName, Action and Resources are sent. RightID, Company and ItemID of
                // the incoming rights are dropped, so the service matches rights by name here.
                List<ZalviRoRight_wcf> collR = new List<ZalviRoRight_wcf>();
                ZalviRoRight_wcf ZalviRoRightWCF;
                // A null array throws before anything is sent. A null element throws partway
                // through, and in both cases no call reaches the service.
                foreach (IZalviRoRight ir in rights)
                {
                    ZalviRoRightWCF = new ZalviRoRight_wcf();
                    ZalviRoRightWCF.RightName = ir.RightName;
                    ZalviRoRightWCF.Action = ir.Action;
                    ZalviRoRightWCF.Resources = ir.Resources;
                    collR.Add(ZalviRoRightWCF);
                }

                // The whole set goes to the service in a single call. Any replace or merge
                // semantics are the service's own.
                m_pipeProxy.SetUserRights(company, user, collR.ToArray());
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Remove a right to the user by its name
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="user">Name of the user</param>
        /// <param name="rightName">Name of the right</param>
        public bool RemoveUserRight(string company, string user, string rightName)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                return m_pipeProxy.RemoveUserRight(company, user, rightName);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Remove a right to the user by its ID
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="user">Name of the user</param>
        /// <param name="rightID">ID of the right</param>
        public bool RemoveUserRightByID(string company, string user, int rightID)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                return m_pipeProxy.RemoveUserRightByID(company, user, rightID);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Remove all rights of the user
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="user">Name of the user</param>
        public void ResetUserRights(string company, string user)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                m_pipeProxy.ResetUserRights(company, user);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Get the list of all groups rights of the company
        /// </summary>
        /// <param name="company">Name of the company</param>
        public IZalviRoRight[] GetAllGroupsRights(string company)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                List<ZalviRoRight> collR = new List<ZalviRoRight>();
                ZalviRoRight_wcf[] rights = m_pipeProxy.GetAllGroupsRights(company);

                foreach (ZalviRoRight_wcf right in rights)
                    collR.Add(new ZalviRoRight(right.RightID, right.RightName, right.Company, right.ItemID, right.Action, right.Resources, right.ResourcesStr));

                return collR.ToArray();
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Get the list of the group rights
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="groupName">Name of the group</param>
        public IZalviRoRight[] GetGroupAllRights(string company, string groupName)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                List<ZalviRoRight> collR = new List<ZalviRoRight>();
                ZalviRoRight_wcf[] rights = m_pipeProxy.GetGroupAllRights(company, groupName);

                foreach (ZalviRoRight_wcf right in rights)
                    collR.Add(new ZalviRoRight(right.RightID, right.RightName, right.Company, right.ItemID, right.Action, right.Resources, right.ResourcesStr));

                return collR.ToArray();
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Get the right of a group
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="groupName">Name of the group</param>
        /// <param name="rightName">Name of the right</param>
        public IZalviRoRight GetGroupRight(string company, string groupName, string rightName)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                ZalviRoRight_wcf right = m_pipeProxy.GetGroupRight(company, groupName, rightName);

                // A null result from the service throws NullReferenceException here.
                return new ZalviRoRight(right.RightID, right.RightName, right.Company, right.ItemID, right.Action, right.Resources, right.ResourcesStr);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Check if right defined for a group by rightID
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="groupName">Name of the group</param>
        /// <param name="rightID">ID of the right</param>
        public bool GroupRightByIDIsDefined(string company, string groupName, int rightID)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                return m_pipeProxy.GroupRightByIDIsDefined(company, groupName, rightID);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Get the right of a group by rightID
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="groupName">Name of the group</param>
        /// <param name="rightID">ID of the right</param>
        public IZalviRoRight GetGroupRightByID(string company, string groupName, int rightID)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                ZalviRoRight_wcf right = m_pipeProxy.GetGroupRightByID(company, groupName, rightID);

                // A null result from the service throws NullReferenceException here.
                return new ZalviRoRight(right.RightID, right.RightName, right.Company, right.ItemID, right.Action, right.Resources, right.ResourcesStr);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Set a right to the group by its name
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="groupName">Name of the group</param>
        /// <param name="rightName">Name of the right</param>
        /// <param name="rightAction">Action of the right</param>
        /// <param name="rightResources">Ressources allowed of the right</param>
        public void SetGroupRight(string company, string groupName, string rightName, string rightAction, string rightResources)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                m_pipeProxy.SetGroupRight(company, groupName, rightName, rightAction, rightResources);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Set a right to the group by its ID
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="groupName">Name of the group</param>
        /// <param name="rightID">ID of the right</param>
        /// <param name="rightAction">Action of the right</param>
        /// <param name="rightResources">Ressources allowed of the right</param>
        public void SetGroupRightByID(string company, string groupName, int rightID, string rightAction, string rightResources)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                m_pipeProxy.SetGroupRightByID(company, groupName, rightID, rightAction, rightResources);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Set a group of rights to the group
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="groupName">Name of the group</param>
        /// <param name="rights">Array of group rights</param>
        public void SetGroupRights(string company, string groupName, IZalviRoRight[] rights)
        {
           try
            {
                if (!m_bConnected)
                    CheckConnection();

                // Same mapping as in SetUserRights: only name, action and resources reach the
                // service.
                List<ZalviRoRight_wcf> collR = new List<ZalviRoRight_wcf>();
                ZalviRoRight_wcf ZalviRoRightWCF;
                foreach (IZalviRoRight ir in rights)
                {
                    ZalviRoRightWCF = new ZalviRoRight_wcf();
                    ZalviRoRightWCF.RightName = ir.RightName;
                    ZalviRoRightWCF.Action = ir.Action;
                    ZalviRoRightWCF.Resources = ir.Resources;
                    collR.Add(ZalviRoRightWCF);
                }

                m_pipeProxy.SetGroupRights(company, groupName, collR.ToArray());
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Remove a right to the group by its name
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="groupName">Name of the group</param>
        /// <param name="rightName">Name of the right</param>
        public bool RemoveGroupRight(string company, string groupName, string rightName)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                return m_pipeProxy.RemoveGroupRight(company, groupName, rightName);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Remove a right to the group by its ID
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="groupName">Name of the group</param>
        /// <param name="rightID">ID of the right</param>
        public bool RemoveGroupRightByID(string company, string groupName, int rightID)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                return m_pipeProxy.RemoveGroupRightByID(company, groupName, rightID);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }
        /// <summary>
        /// Remove all rights of the group
        /// </summary>
        /// <param name="company">Name of the company</param>
        /// <param name="groupName">Name of the group</param>
        public void ResetGroupRights(string company, string groupName)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                m_pipeProxy.ResetGroupRights(company, groupName);
            }
            catch (Exception e)
            {
                string sTmp = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// Disposable interface implementation
        /// </summary>
        public void Dispose()
        {
            // Dispose pipe Channel
            if (m_pipeProxy != null)
            {
                // The factory is only closed while a proxy exists. Clearing the proxy alone would
                // leave the factory open.
                if (m_pipeFactory != null)
                {
                    try
                    {
                        // A graceful Close can fail on a faulted or stalled pipe. Abort then
                        // releases the factory without waiting.
                        m_pipeFactory.Close();
                    }
                    catch (CommunicationException) { m_pipeFactory.Abort(); }
                    catch (TimeoutException) { m_pipeFactory.Abort(); }
                    // Cleared after both paths so that a later Dispose call does nothing.
                    m_pipeFactory = null;
                }

                m_pipeProxy = null;
            }
        }
    }
}
