using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using ZalviRo.Core.Exceptions;
using ZalviRo.Driver.Service;
using ZalviRo.Driver.WCF;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// Plain data holder returned to COM clients. The fixed Guid is the class identity registered
    /// for COM, so changing it breaks clients built against it. Properties store what they are
    /// given, with no checks.
    /// </summary>
    [ComVisible(true)]
    [Guid("B55D07B5-E0E7-400E-AE77-7ABE6CBC68BC")]
    public class ZalviRoMenu:IZalviRoMenu
    {
        #region Fields
        private string _MenuCompany;
        private int _MenuID;
        private string _MenuAlias;
        private string _MenuPath;
        private int _MenuType;
        #endregion Fields

        #region Properties
        public String MenuCompany
        {
            get { return _MenuCompany; }
            set { _MenuCompany = value; }
        }

        public Int32 MenuID
        {
            get { return _MenuID; }
            set { _MenuID = value; }
        }

        public String MenuAlias
        {
            get { return _MenuAlias; }
            set { _MenuAlias = value; }
        }

        public String MenuPath
        {
            get { return _MenuPath; }
            set { _MenuPath = value; }
        }

        public Int32 MenuType
        {
            get { return _MenuType; }
            set { _MenuType = value; }
        }
        #endregion Properties

        #region Constructors
        public ZalviRoMenu(string company, int menuID, string menuAlias, string menuPath, int menuType)
        {
            MenuCompany = company;
            MenuID = menuID;
            MenuAlias = menuAlias;
            MenuPath = menuPath;
            MenuType = menuType;
        }
        /// <summary>
        /// COM can only create a class through a public parameterless constructor, so this must
        /// stay even though every menu built in this file uses the full constructor.
        /// </summary>
        public ZalviRoMenu() { }
        #endregion Constructors
    }

    /// <summary>
    /// COM-visible front for the secured menus service. Every operation connects lazily through
    /// CheckConnection() when no channel is marked connected. It forwards its arguments unchanged
    /// and rethrows any failure as a plain Exception carrying the method and class name.
    /// </summary>
    [ComVisible(true)]
    [ Guid("294519AD-A78B-4B3A-AD27-5D5F08171B04")]
    public class ZalviroMenusManagement : ZalviRoDriverInteropDisposableBase, IMenusManagement
    {
        #region Fields

        private ChannelFactory<ZalviRo.Driver.WCF.Secure.IMenus> m_channelFactory = null;
        private ZalviRo.Driver.WCF.Secure.IMenus m_proxy = null;
        /// <summary>
        /// Set only at the end of a successful connect. Every operation tests it before touching
        /// m_proxy.
        /// </summary>
        protected bool m_bConnected = false;
        // the user InitConnection connected as, kept when a faulted channel is made again
        ZalviRo.Driver.Service.ZalviRoAuthentBehavior m_authBehavior;

        #endregion Fields

        #region Methods

        /// <summary>
        /// Opens a channel with no authentication behavior, like the protected overload. Use
        /// InitConnection when the service must know the user and connection.
        /// </summary>
        public void CheckConnection(string dvUser) 
        {
            // The Click and DECiDE DAL Service provides services used by client applications
            // But it also provides services to set/get secured data for DDIs, Menus & Portals
            // As we don't want any confusion by a client toward the onwer of the service, we must identify
            // the caller during the init of the conversation.
            // This method must be used to open a conversation with the get/set methods without providing the info about the conx string
            // and the NTLogin of the current DDI or User. It means that data returned will not be ciphred nor decyphred.

            // ATTENTION, this method opens an unsecured conversation, it means that the caller has the control on the identification
            // of the caller.
            m_bConnected = false;
            m_authBehavior = null;

            // The previous channel and factory are released first so a reconnect does not leave
            // the old factory open. This also runs base.Dispose on every reconnect, not only at
            // final release.
            if (m_proxy != null)
                Dispose();

            //Build binding
            try
            {
                NetTcpBinding binding = new NetTcpBinding();
                // Raised from the NetTcpBinding default of 65,536 bytes so that long menu lists
                // are not rejected when received.
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                // Each operation waits at most this long for the service before failing with a
                // TimeoutException.
                binding.SendTimeout = Common.ReadNetworkTimeout();

                // A null port makes .Value below throw InvalidOperationException. That is caught
                // and reported as a connection failure.
                int? portNumber = ZalviRo.Driver.WCF.UserManagementService.ReadZalviRoLogPort(true);

                //Use secure service proxy
                EndpointAddress endpointAddress = new EndpointAddress(string.Format(
                    "net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/Menus", portNumber.Value )
                    );
                // The address is loopback only, so the service must run on the same machine as
                // this bridge.
                m_channelFactory = new ChannelFactory<ZalviRo.Driver.WCF.Secure.IMenus>(binding, endpointAddress);
                // CreateChannel does not contact the service. The connection opens on the first
                // operation call, so an unreachable service shows up there, not here.
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception e)
            {
                // m_bConnected is still false, so the next operation tries to connect again.
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Click and DECiDE DAL Service", e);
            }

            m_bConnected = true;
        }

        /// <summary>
        /// Lazy connect used by every operation. It attaches the ZalviRoAuthentBehavior of an
        /// earlier InitConnection, so a reconnect keeps that identity; without one, none.
        /// </summary>
        protected void CheckConnection()
        {
            m_bConnected = false;

            if (m_proxy != null)
                Dispose();

            //Build binding
            try
            {
                NetTcpBinding binding = new NetTcpBinding();
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                binding.SendTimeout = Common.ReadNetworkTimeout();

                int? portNumber = ZalviRo.Driver.WCF.UserManagementService.ReadZalviRoLogPort(true);

                //Use secure service proxy
                EndpointAddress endpointAddress = new EndpointAddress(string.Format(
                    "net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/Menus", portNumber.Value)
                    );
                m_channelFactory = new ChannelFactory<ZalviRo.Driver.WCF.Secure.IMenus>(binding, endpointAddress);
                if (m_authBehavior != null) m_channelFactory.Endpoint.Behaviors.Add(m_authBehavior);
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception e)
            {
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Click and DECiDE DAL Service", e);
            }

            m_bConnected = true;
        }

        /// <summary>
        /// Init the connection number for a particular DDI.
        /// This avoid communication with the DB to check the connection number availability and
        /// drastically improve the performance.
        /// </summary>
        /// <param name="dvUser"></param>
        /// <param name="cnxId"></param>
        public void InitConnection(string dvUser, string cnxId)
        {
            // Setup authentication behavior
            m_bConnected = false;

            if (m_proxy != null)
                Dispose();

            //Build binding
            try
            {
                NetTcpBinding binding = new NetTcpBinding();
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                binding.SendTimeout = Common.ReadNetworkTimeout();

                int? portNumber = ZalviRo.Driver.WCF.UserManagementService.ReadZalviRoLogPort(true);

                //Use secure service proxy
                EndpointAddress endpointAddress = new EndpointAddress(string.Format(
                    "net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/Menus", portNumber.Value)
                    );
                m_channelFactory = new ChannelFactory<ZalviRo.Driver.WCF.Secure.IMenus>(binding, endpointAddress);

                // Add our custom behaviors
                ZalviRoAuthentBehavior objAuthentCtx = new ZalviRoAuthentBehavior(dvUser, cnxId);
                // Behaviors must be on the endpoint before CreateChannel opens the factory. Added
                // afterwards, they would not apply to this channel.
                m_channelFactory.Endpoint.Behaviors.Add(objAuthentCtx);
                m_authBehavior = objAuthentCtx;

                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception e)
            {
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Click and DECiDE DAL Service", e);
            }

            // From here on, the lazy check in each operation keeps this authenticated channel
            // instead of building an anonymous one.
            m_bConnected = true;
        }

        /// <summary>
        /// Get the list of menus avaialble for the current company
        /// </summary>
        /// <param name="company">Name of the current company</param>
        /// <returns>List of menus</returns>
        /// <remarks></remarks>
        public IZalviRoMenu[] GetMenus(string company)
        {
            try
            {
                // C# accepts a null resource in using, so when tracing is off no trace object is
                // created and nothing is disposed.
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    // The first use connects without authentication unless InitConnection or
                    // CheckConnection(string) has already succeeded.
                    if (!m_bConnected)
                        CheckConnection();

                    List<ZalviRoMenu> list = new List<ZalviRoMenu>();
                    // Each WCF record is copied into ZalviRoMenu so COM clients never receive the
                    // data-contract type. An empty array from the service gives an empty result.
                    ZalviRo.Driver.WCF.Secure.ZalviRoMenu_wcf[] menus = m_proxy.GetMenus(company); 
                    foreach (ZalviRo.Driver.WCF.Secure.ZalviRoMenu_wcf menu in menus)
                    {
                        list.Add(
                            new ZalviRoMenu(menu.Company, menu.MenuID, menu.MenuAlias, menu.MenuPath, menu.MenuType)
                            );
                    }
                    return list.ToArray();
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                // The original exception is kept as InnerException. COM clients see only the
                // message, so the method and class prefix is what tells them where the failure
                // happened.
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) +
                ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Get all the menus for a group
        /// </summary>
        /// <param name="company">Name of the current company</param>
        /// <param name="groups">array of group</param>
        /// <returns>List of menus</returns>
        /// <remarks></remarks>
        public IZalviRoMenu[] GetGroupsMenus(string company, string[] groups)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    List<ZalviRoMenu> list = new List<ZalviRoMenu>();
                    // groups is passed as given. How an empty array is treated is up to the
                    // service.
                    ZalviRo.Driver.WCF.Secure.ZalviRoMenu_wcf[] menus = m_proxy.GetGroupsMenus(company, groups); 
                    foreach (ZalviRo.Driver.WCF.Secure.ZalviRoMenu_wcf menu in menus)
                    {
                        list.Add(
                            new ZalviRoMenu(menu.Company, menu.MenuID, menu.MenuAlias, menu.MenuPath, menu.MenuType)
                            );
                    }
                    return list.ToArray();
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) +
                ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Check if a menu exists for the current company
        /// </summary>
        /// <param name="company">Name of the current company</param>
        /// <param name="menuID">Id of the menu to check</param>
        /// <returns>True if the menu already exists</returns>
        /// <remarks></remarks>
        public bool MenuExists(string company, int menuID)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                   return m_proxy.MenuExists(company, menuID);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) +
                ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Get the characteristics of a menu from its ID
        /// </summary>
        /// <param name="company">Name of the current company</param>
        /// <param name="menuID">Id of the menu</param>
        /// <returns>ZalviRoMenu object with all charcteristics of a menu</returns>
        /// <remarks></remarks>
        public IZalviRoMenu GetMenu(string company, int menuID)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    ZalviRo.Driver.WCF.Secure.ZalviRoMenu_wcf menu = m_proxy.GetMenu(company, menuID);
                    // The fields are copied into the COM-visible type so the client never holds
                    // the WCF record.
                    return new ZalviRoMenu(menu.Company, menu.MenuID, menu.MenuAlias, menu.MenuPath, menu.MenuType);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) +
                ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Get a ZalviRoMenu object from its company and menu alias
        /// </summary>
        /// <param name="company">Name of the current company</param>
        /// <param name="menuAlias">Alias of the menu</param>
        /// <returns>ZalviRoMenu object with all charcteristics of a menu</returns>
        /// <remarks></remarks>
        public IZalviRoMenu GetMenuByAlias(string company, string menuAlias, string[] groups)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // groups is forwarded along with the alias, and the service applies it to the
                    // lookup.
                    ZalviRo.Driver.WCF.Secure.ZalviRoMenu_wcf menu = m_proxy.GetMenuByAlias(company, menuAlias, groups);
                    return new ZalviRoMenu(menu.Company, menu.MenuID, menu.MenuAlias, menu.MenuPath, menu.MenuType);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) +
                ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Add a new menu and return its ID
        /// </summary>
        /// <param name="company">Name of the current company</param>
        /// <param name="menuAlias">Menu Alias (or description)</param>
        /// <param name="menuPath">Menu Path</param>
        /// <param name="menuType">Menu Type</param>
        /// <returns>Menu ID of the newly added menu</returns>
        /// <remarks></remarks>
        public int AddNewMenu(string company, string menuAlias, string menuPath, int menuType)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // The ID comes from the service as is. This method does not check it.
                    return m_proxy.AddNewMenu(company, menuAlias, menuPath, menuType);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) +
                ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Remove a menu including its links in the securities
        /// </summary>
        /// <param name="company">Name of the current company</param>
        /// <param name="menuID">Menu ID</param>
        /// <returns>True if the menu has been removed, otherwise False</returns>
        /// <remarks></remarks>
        public bool RemoveMenu(string company, int menuID)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    return m_proxy.RemoveMenu(company, menuID);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) +
                ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Update the full description of a ZalviRoMenu
        /// </summary>
        /// <param name="company">Name of the current company</param>
        /// <param name="menuID">Id of the ZalviRoMenu to update</param>
        /// <param name="newMenuAlias">Menu alias (or description)</param>
        /// <param name="newMenuPath">New menu path</param>
        /// <remarks></remarks>
        public void UpdateMenu(string company, int menuID, string newMenuAlias, string newMenuPath)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.UpdateMenu(company, menuID, newMenuAlias, newMenuPath);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) +
                ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Set only the description (alias) of a ZalviRoMenu
        /// </summary>
        /// <param name="company">Name of the current company</param>
        /// <param name="menuID">Id of the ZalviRoMenu to update</param>
        /// <param name="menuAlias">New alias (or description)</param>
        /// <remarks></remarks>
        public void SetMenuDescription(string company, int menuID, string menuAlias)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.SetMenuDescription(company, menuID, menuAlias);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) +
                ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Set only the path of a ZalviRoMenu
        /// </summary>
        /// <param name="company">Name of the current company</param>
        /// <param name="menuID">Id of the ZalviRoMenu to update</param>
        /// <param name="menuPath">New path</param>
        /// <remarks></remarks>
        public void SetMenuPath(string company, int menuID, string menuPath)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.SetMenuPath(company, menuID, menuPath);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) +
                ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Restore a not existing menu by its Alias and linked it to its securities
        /// </summary>
        /// <param name="company">Name of the current company</param>
        /// <param name="menuID">Last ID of the menu</param>
        /// <param name="menuAlias">Menu alias</param>
        /// <param name="menuPath">New path</param>
        /// <param name="menuType">New Menu type</param>
        /// <remarks></remarks>
        public void RestoreMenu(string company, int menuID, string menuAlias, string menuPath, int menuType)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.RestoreMenu(company, menuID, menuAlias, menuPath, menuType);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) +
                ", " + ex.GetMessage(true, 5, true, true, 0), ex);
            }
        }


        /// <summary>
        /// Release the defined object
        /// </summary>
        /// <remarks></remarks>
        public override void Dispose()
        {
            using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)) : null)
            {
                if (m_proxy != null)
                {
                    if (m_channelFactory != null)
                    {
                        // Close waits for an orderly shutdown and throws on a faulted or stalled
                        // factory. Abort then tears it down at once. Any other exception type from
                        // Close propagates out of Dispose.
                        try
                        {
                            m_channelFactory.Close();
                        }
                        catch (CommunicationException)
                        {
                            m_channelFactory.Abort();
                        }
                        catch (TimeoutException)
                        {
                            m_channelFactory.Abort();
                        }

                        // Cleared even after Abort, so a second Dispose skips the close step.
                        m_channelFactory = null;
                    }
                    m_proxy = null;
                }

                // This class releases its own channel before the base class cleanup runs.
                m_bConnected = false;
                base.Dispose();
            }
        }
        #endregion Methods
    }
}
