/*
 * Gives COM clients access to menu records by forwarding each call over a local named pipe to a
 * WCF service and turning the returned ZalviRoMenu_wcf records into ZalviRoMenu objects. The two
 * CheckConnection overloads build the same channel, and InitConnection builds it with an
 * authentication behavior made from the user and connection id. Each of the three disposes any
 * previous factory and proxy, creates new ones, and sets m_bConnected only after success.
 * Operations reconnect lazily through the parameterless CheckConnection, so a channel rebuilt
 * there carries no authentication behavior; InitConnection must be called again to get one back.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using ZalviRo.Driver.WCF.Secure;

using System.Runtime.InteropServices;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// Menus Management definition
    /// </summary>
    [Guid("294519AD-A78B-4B3A-AD27-5D5F08171B04")]
    [ComVisible(true)]
    public class ZalviroMenusManagement : IMenusManagement, IDisposable
    {
        /// <summary>
        /// Named pipe factory
        /// </summary>
        private ChannelFactory<WCF.Secure.IMenus> m_pipeFactory;

        /// <summary>
        /// Named pipe proxy
        /// </summary>
        private IMenus m_pipeProxy = null;

        /// <summary>
        /// Client connection to the server
        /// </summary>
        protected Boolean m_bConnected = false;
        #region IMenusManagement Members
        
        /// <summary>
        /// Check that the connection to the server is established
        /// If not try to reach it.
        /// </summary>
        public void CheckConnection(string dvUser)
        {
            // Cleared before anything else so that, if building the channel throws, the object is
            // left marked as not connected and the next operation tries again.
            m_bConnected = false;

            if (null != m_pipeProxy)
            {
                // Releases the previous factory and proxy before the fields are overwritten, so
                // reconnecting does not leave an old factory open.
                this.Dispose();
            }

            try
            {
                string URI = "net.pipe://localhost/ZalviRoDriverService/Secure/Menus";

                NetNamedPipeBinding binding = new NetNamedPipeBinding();
                // Raised from the binding's default of 65536 bytes so that large replies, such as
                // long menu lists, are not rejected.
                binding.MaxReceivedMessageSize = int.MaxValue;
                // Each request may take up to 20 seconds to send before a TimeoutException is
                // raised.
                binding.SendTimeout = new TimeSpan(0, 0, 20);

                EndpointAddress epAddress = new EndpointAddress(URI);

                m_pipeFactory = new ChannelFactory<IMenus>(binding, epAddress);
                // CreateChannel does not contact the service; the pipe is opened on the first
                // operation, so m_bConnected being true means a proxy exists, not that the service
                // was reached.
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                this.Dispose();
                // Disposes whatever was created before the failure, then wraps the original
                // exception as the inner exception.
                throw new ZalviRoDriverException("An exception occured when connecting to the Northbrook Insight DAL Service", ex);
            }
            m_bConnected = true;
        }


        /// <summary>
        /// Check that the connection to the server is established
        /// If not try to reach it.
        /// </summary>
        protected void CheckConnection()
        {
            // Same steps as the public overload; every operation that finds m_bConnected false
            // calls this one.
            m_bConnected = false;

            if (null != m_pipeProxy)
            {
                this.Dispose();
            }

            try
            {
                string URI = "net.pipe://localhost/ZalviRoDriverService/Secure/Menus";

                NetNamedPipeBinding binding = new NetNamedPipeBinding();
                binding.MaxReceivedMessageSize = int.MaxValue;
                binding.SendTimeout = new TimeSpan(0, 0, 20);

                EndpointAddress epAddress = new EndpointAddress(URI);

                m_pipeFactory = new ChannelFactory<IMenus>(binding, epAddress);
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Northbrook Insight DAL Service", ex);
            }
            m_bConnected = true;
        }

        /// <summary>
        /// Initialize the connection with the server (with authent behaviors)
        /// </summary>
        /// <param name="dvUser"></param>
        /// <param name="cnxId"></param>
        public void InitConnection(string dvUser, string cnxId)
        {

            m_bConnected = false;

            if (null != m_pipeProxy)
            {
                this.Dispose();
            }

            try
            {
                string URI = "net.pipe://localhost/ZalviRoDriverService/Secure/Menus";

                NetNamedPipeBinding binding = new NetNamedPipeBinding();
                binding.MaxReceivedMessageSize = int.MaxValue;
                binding.SendTimeout = new TimeSpan(0, 0, 20);

                EndpointAddress epAddress = new EndpointAddress(URI);

                m_pipeFactory = new ChannelFactory<IMenus>(binding, epAddress);

                ZalviRo.Driver.Service.ZalviRoAuthentBehavior authBehavior = new ZalviRo.Driver.Service.ZalviRoAuthentBehavior(dvUser, cnxId);
                // Must be added before CreateChannel, which opens the factory; endpoint behaviors
                // cannot be changed once it is open.
                m_pipeFactory.Endpoint.Behaviors.Add(authBehavior);
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Northbrook Insight DAL Service", ex);
            }
            m_bConnected = true;
        }

        public IZalviRoMenu[] GetMenus(string company)
        {
            // The || stops at !m_bConnected, so the cast and state read run only after a connect
            // method has set the flag along with a proxy.
            try
            {
                // A channel that has faulted no longer counts as connected, so the next call
                // builds a new one.
                if (!m_bConnected || ((ICommunicationObject)m_pipeProxy).State == CommunicationState.Faulted)
                    CheckConnection();

                List<ZalviRoMenu> resultMenus = new List<ZalviRoMenu>();
                // An empty reply array gives an empty result array; the loop keeps the service's
                // order.
                ZalviRoMenu_wcf[] wcfMenus = m_pipeProxy.GetMenus(company);

                foreach (ZalviRoMenu_wcf menu in wcfMenus)
                {
                    // Each wire record becomes a new ZalviRoMenu with its company, id, alias, path
                    // and type copied in that order.
                    resultMenus.Add(new ZalviRoMenu(menu.Company, menu.MenuID, menu.MenuAlias, menu.MenuPath, menu.MenuType));
                }

                return resultMenus.ToArray();
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                // The exception goes back to the caller; m_bConnected is not cleared here, so a
                // failed call does not by itself force a reconnect next time.
                throw ex;
            }
        }

        public IZalviRoMenu[] GetGroupsMenus(string company, string[] groups)
        {
            try
            {
                // Only the flag is checked, unlike GetMenus, so a faulted channel keeps being used
                // here while m_bConnected stays true.
                if (!m_bConnected)
                    CheckConnection();

                List<ZalviRoMenu> resultMenus = new List<ZalviRoMenu>();
                // groups goes to the service as given; the conversion loop below is the same as in
                // GetMenus.
                ZalviRoMenu_wcf[] wcfMenus = m_pipeProxy.GetGroupsMenus(company, groups);

                foreach (ZalviRoMenu_wcf menu in wcfMenus)
                {
                    resultMenus.Add(new ZalviRoMenu(menu.Company, menu.MenuID, menu.MenuAlias, menu.MenuPath, menu.MenuType));
                }

                return resultMenus.ToArray();
            }
            catch (Exception ex)
            {

                String msg = ex.Message;
                throw ex;
            }
        }

        public bool MenuExists(string company, int menuID)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                // Returns the service's answer directly; no local lookup is made.
                return m_pipeProxy.MenuExists(company, menuID);

            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                throw ex;
            }
        }

        public IZalviRoMenu GetMenu(string company, int menuID)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                ZalviRoMenu_wcf menu = m_pipeProxy.GetMenu(company, menuID);
                // The single reply record is converted the same way as each element in GetMenus.
                return new ZalviRoMenu(menu.Company, menu.MenuID, menu.MenuAlias, menu.MenuPath, menu.MenuType);

            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                throw ex;
            }
        }

        public IZalviRoMenu GetMenuByAlias(string company, string menuAlias, string[] groups)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                ZalviRoMenu_wcf menu = m_pipeProxy.GetMenuByAlias(company, menuAlias, groups);
                // The reply is a struct, never null: an unknown alias gets the service's MenuNotFound fault.
                return new ZalviRoMenu(menu.Company, menu.MenuID, menu.MenuAlias, menu.MenuPath, menu.MenuType);

            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                throw ex;
            }
        }


        public int AddNewMenu(string company, string menuAlias, string menuPath, int menuType)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                // Returns the service's int result unchanged; the caller gets no ZalviRoMenu
                // object for the new entry.
                return m_pipeProxy.AddNewMenu(company, menuAlias, menuPath, menuType);
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                throw ex;
            }
        }

        public bool RemoveMenu(string company, int menuID)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                return m_pipeProxy.RemoveMenu(company, menuID);
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                throw ex;
            }
        }

        public void UpdateMenu(string company, int menuID, string newMenuAlias, string newMenuPath)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                // newMenuAlias and newMenuPath are sent together in one call, while
                // SetMenuDescription and SetMenuPath each change one value.
                m_pipeProxy.UpdateMenu(company, menuID, newMenuAlias, newMenuPath);
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                throw ex;
            }
        }

        public void SetMenuDescription(string company, int menuID, string menuAlias)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                // The menuAlias argument is forwarded as the value for the service's
                // SetMenuDescription.
                m_pipeProxy.SetMenuDescription(company, menuID, menuAlias);
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                throw ex;
            }
        }

        public void SetMenuPath(string company, int menuID, string menuPath)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                m_pipeProxy.SetMenuPath(company, menuID, menuPath);
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                throw ex;
            }
        }

        public void RestoreMenu(string company, int menuID, string menuAlias, string menuPath, int menuType)
        {
            try
            {
                if (!m_bConnected)
                    CheckConnection();

                // Unlike AddNewMenu, the caller supplies menuID here, along with alias, path and
                // type.
                m_pipeProxy.RestoreMenu(company, menuID, menuAlias, menuPath, menuType);
            }
            catch (Exception ex)
            {
                String msg = ex.Message;
                throw ex;
            }
        }
        #endregion

        #region IDisposable Members
        /// <summary>
        /// Close resources
        /// </summary>
        public void Dispose()
        {
            // Does nothing when no proxy exists, so it can be called repeatedly, including from
            // the connect methods before they build a new channel.
            if (null != m_pipeProxy)
            {
                if (null != m_pipeFactory)
                {
                    try
                    {
                        // Close waits for the factory to shut down; on a communication fault or
                        // timeout, Abort tears it down at once, and other exception types pass to
                        // the caller.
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
                // Clearing both fields makes the connect methods' null test skip disposal next
                // time; m_bConnected is left for those methods to reset.
                m_pipeProxy = null;
            }
        }

        #endregion
    }
}
