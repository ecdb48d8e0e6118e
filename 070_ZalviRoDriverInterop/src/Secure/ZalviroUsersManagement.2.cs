using System;
using System.Collections.Generic;
using System.Linq;

using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Channels;
using System.Runtime.InteropServices;

using ZalviRo.Driver.WCF.Secure;
using ZalviRo.Driver.Service;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// ZalviroUsersManagement class --> COM VISIBLE (vbscript)
    /// </summary>
    [GuidAttribute("322244CD-1681-4270-B89A-CF355DFB0B19")]
    [ComVisibleAttribute(true)]
    public class ZalviroUsersManagement : IUsersManagement, IDisposable
    {
        #region WCF Proxy

        /// <summary>
        /// WCF proxy factory
        /// </summary>
        private System.ServiceModel.ChannelFactory<ZalviRo.Driver.WCF.Secure.IUsers> m_pipeFactory;

        /// <summary>
        /// WCF proxy instantiation
        /// </summary>
        private ZalviRo.Driver.WCF.Secure.IUsers m_pipeProxy;

        /// <summary>
        /// Flag indicating if the connection to the ZalviRoDriver service is established
        /// </summary>
        protected bool m_bConnected;

        #endregion

        /// <summary>
        /// Checking connection of service user interface (ZalviRoTray) to the ZalviRoDriver
        /// </summary>
        /// <param name="dvUser">Share network directory name of the service user</param>
        public void CheckConnection(string dvUser)
        {
            // The flag is cleared first so that a failure below leaves the instance marked as not
            // connected and the next call retries the setup.
            m_bConnected = false;
            // An existing proxy and factory are released before a new pair is built, so repeated
            // calls never hold two channels open.
            if (m_pipeProxy != null) Dispose();

            try
            {
                NetNamedPipeBinding pipeBinding = new NetNamedPipeBinding();
                // Raised to the largest allowed size so that large user or login lists returned by
                // the service are not rejected by the default receive quota.
                pipeBinding.MaxReceivedMessageSize = Int32.MaxValue;
                // Each call waits up to 20 seconds for the send before a TimeoutException is
                // raised.
                pipeBinding.SendTimeout = new TimeSpan(0, 0, 20);

                // The address must match the endpoint the service listens on; a different path
                // fails only when the first operation is called, not here.
                EndpointAddress pipeAddress = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/Users");
                m_pipeFactory = new ChannelFactory<ZalviRo.Driver.WCF.Secure.IUsers>(pipeBinding, pipeAddress);
                // CreateChannel does not contact the service, so reaching the end of this block
                // does not prove the service is running.
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (System.Exception ex)
            {
                // Partial setup is released before rethrowing so that a half-built factory is not
                // kept alive.
                Dispose();
                throw new ZalviRoDriverException("An exception occured occured when connecting to the Northwind DAL Service", ex);
            }
            // Set only after the proxy exists; every operation below relies on this flag to skip
            // rebuilding the channel.
            m_bConnected = true;
        }

        /// <summary>
        /// Checking connection of service (ZalviRoDriver) to the ZalviRoDriver
        /// </summary>
        protected void CheckConnection()
        {
            // Used by the operations below when no connection exists yet; it attaches no
            // authentication behaviour, unlike InitConnection.
            m_bConnected = false;
            if (m_pipeProxy != null) Dispose();

            try
            {
                NetNamedPipeBinding pipeBinding = new NetNamedPipeBinding();
                pipeBinding.MaxReceivedMessageSize = Int32.MaxValue;
                pipeBinding.SendTimeout = new TimeSpan(0, 0, 20);

                EndpointAddress pipeAddress = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/Users");
                m_pipeFactory = new ChannelFactory<ZalviRo.Driver.WCF.Secure.IUsers>(pipeBinding, pipeAddress);
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (System.Exception ex)
            {
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Northwind DAL Service", ex);
            }
            m_bConnected = true;
        }

        /// <summary>
        /// Init the connection of a specific user
        /// </summary>
        /// <param name="dvUser">Share network directory name of the service user</param>
        /// <param name="cnxId">Specific connection id</param>
		public void InitConnection(string dvUser, string cnxId)
		{
            m_bConnected = false;
            if (m_pipeProxy != null) Dispose();

            try
            {
                NetNamedPipeBinding pipeBinding = new NetNamedPipeBinding();
                pipeBinding.MaxReceivedMessageSize = Int32.MaxValue;
                pipeBinding.SendTimeout = new TimeSpan(0, 0, 20);

                EndpointAddress pipeAddress = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/Users");
                m_pipeFactory = new ChannelFactory<ZalviRo.Driver.WCF.Secure.IUsers>(pipeBinding, pipeAddress);
                // The behaviour carries the share name and connection id with each message sent
                // through this factory.
                ZalviRoAuthentBehavior authBe = new ZalviRoAuthentBehavior(dvUser, cnxId);
                // It must be added before CreateChannel; behaviours added after the channel is
                // created do not apply to it.
                m_pipeFactory.Endpoint.Behaviors.Add(authBe);
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (System.Exception ex)
            {
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Northwind DAL Service", ex);
            }
            m_bConnected = true;
        }

        #region Users

        /// <summary>
        /// Retrieves all users
        /// </summary>
        /// <param name="company">Company (empty is none)</param>
        /// <returns></returns>
        public IZalviRoUser[] GetUsers(string company)
        {
            try
            {
                // Connects lazily on first use; after InitConnection the flag is already set, so
                // the authenticated channel is kept.
                if (!m_bConnected) CheckConnection();
                IZalviRoUser[] users;
                
                List<ZalviRoUser> listUsers = new List<ZalviRoUser>();
                // Each item returned by the service is copied into a COM-visible user object, so
                // callers never receive the service contract type.
                RenewChannelIfFaulted();
                var user_wcfs = m_pipeProxy.GetUsers(company);
                foreach (var user_wcf in user_wcfs)
                    listUsers.Add(new ZalviRoUser(user_wcf.UserName, user_wcf.UserCompany, user_wcf.UserLastName, user_wcf.UserPwd, user_wcf.IsActive, user_wcf.IsCal,user_wcf.IsWebBuilderUser));

                users = listUsers.ToArray();

                return users;
            }
			catch (System.Exception ex)
			{
                string exMsg = ex.Message;
                // Rethrowing with "throw ex" resets the stack trace to this method; the same
                // pattern is used in every operation below.
                throw ex;
			}
        }

        /// <summary>
        /// Get the user
        /// </summary>
        /// <param name="company">Related company (empty is none)</param>
        /// <param name="user">The user</param>
        /// <returns></returns>
        public IZalviRoUser GetUser(string company, string user)
        {
            try
            {
                if (!m_bConnected) CheckConnection();

                RenewChannelIfFaulted();
                var user_wcf = m_pipeProxy.GetUser(company, user);
                
                return new ZalviRoUser(user_wcf.UserName, user_wcf.UserCompany, user_wcf.UserLastName, user_wcf.UserPwd, user_wcf.IsActive, user_wcf.IsCal, user_wcf.IsWebBuilderUser);
            }
            catch (System.Exception ex)
            {
                string exMsg = ex.Message;
                throw ex;
            }
        }

        /// <summary>
        /// Check if the user exists
        /// </summary>
        /// <param name="company">Company (empty is none)</param>
        /// <param name="user">The user to check</param>
        /// <returns></returns>
        public bool UserExists(string company, string user)
		{
			try
			{
                if (!m_bConnected) CheckConnection();

                RenewChannelIfFaulted();
                return m_pipeProxy.UserExists(company, user);
			}
			catch (System.Exception ex)
			{
                string exMsg = ex.Message;
                throw ex;
			}
		}

        /// <summary>
        /// Checks if the user is an administrator
        /// </summary>
        /// <param name="company">Company (empty is none)</param>
        /// <param name="user">The user to check</param>
        /// <returns></returns>
        public bool IsUserAdmin(string company, string user)
		{
			try
			{
                if (!m_bConnected) CheckConnection();

                RenewChannelIfFaulted();
                return m_pipeProxy.IsUserAdmin(company, user);
			}
			catch (System.Exception ex)
			{
                string exMsg = ex.Message;
                throw ex;
			}
		}

        /// <summary>
        /// Add a new user
        /// </summary>
        /// <param name="company">Related company (empty is none)</param>
        /// <param name="user">User name</param>
        /// <param name="lastName">Last name</param>
        /// <param name="password">Password</param>
        /// <param name="bActive">True if the user is active</param>
        /// <param name="bCal">True if the user is a CAL user</param>
        /// <param name="bWebBuilder">True if the user is a web builder user</param>
		public void AddNewUser(string company, string user, string lastName, string password, bool bActive, bool bCal, bool bWebBuilder) 
		{
            try
            {
                if (!m_bConnected) CheckConnection();

                RenewChannelIfFaulted();
                m_pipeProxy.AddNewUser(company, user, lastName, password, bActive, bCal, bWebBuilder);
            }
            catch (System.Exception ex)
            {
                string exMsg = ex.Message;
                throw ex;
            }

        }

        /// <summary>
        /// Restore an inactive user
        /// </summary>
        /// <param name="company">Related company (empty is none)</param>
        /// <param name="user">The user being restored</param>
        /// <param name="lastName">Last name</param>
        /// <param name="password">Password</param>
        /// <param name="bActive">True if the user is active</param>
        /// <param name="bCal">True if the user is a CAL user</param>
        /// <param name="bWebBuilder">True if the user is a web builder user</param>
		public void RestoreUser(string company, string user, string lastName, string password, bool bActive, bool bCal, bool bWebBuilder) 
		{
            try
            {
                if (!m_bConnected) CheckConnection();

                RenewChannelIfFaulted();
                m_pipeProxy.RestoreUser(company, user, lastName, password, bActive, bCal, bWebBuilder);
            }
			catch (System.Exception ex)
			{
                string exMsg = ex.Message;
                throw ex;
			}
        }

        /// <summary>
        /// Update User
        /// </summary>
        /// <param name="company">Related company (empty is none)</param>
        /// <param name="user">The user being updated</param>
        /// <param name="zalviroUser">User properties</param>
        public void UpdateUser(string company, string user, ZalviRoUser zalviroUser)
        {
            try
            {
                if (!m_bConnected) CheckConnection();

                ZalviRoUser_wcf zalviroUserWcf = new ZalviRoUser_wcf();

                // The service receives UserID as the user name, while the user argument still
                // identifies which existing record to change.
                zalviroUserWcf.UserName = zalviroUser.UserID;
                zalviroUserWcf.UserLastName = zalviroUser.UserLastName;
                zalviroUserWcf.UserCompany = zalviroUser.UserCompany;
                zalviroUserWcf.UserPwd = zalviroUser.UserPwd;
                zalviroUserWcf.IsActive = zalviroUser.IsActive;
                zalviroUserWcf.IsCal = zalviroUser.IsCal;
                zalviroUserWcf.IsWebBuilderUser = zalviroUser.IsWebBuilderUser;
                RenewChannelIfFaulted();

                m_pipeProxy.UpdateUser(company, user, zalviroUserWcf);
            }
            catch (System.Exception ex)
            {
                string exMsg = ex.Message;
                throw ex;
            }
             
        }

        /// <summary>
        /// Update User
        /// </summary>
        /// <param name="company">Related company (empty is none)</param>
        /// <param name="user">The user being updated</param>
        /// <param name="newUser">New user name</param>
        /// <param name="lastName">Last name</param>
        /// <param name="password">Password</param>
        /// <param name="bActive">True if the user is active</param>
        /// <param name="bCal">True if the user is a CAL user</param>
        /// <param name="bWebBuilder">True if the user is a web builder user</param>
		public void UpdateUser(string company, string user, string newUser, string lastName, string password, bool bActive, bool bCal, bool bWebBuilder) 
		{
            try
            {
                if (!m_bConnected) CheckConnection();

                ZalviRoUser_wcf zalviroUserWcf = new ZalviRoUser_wcf();

                // Passing a newUser that differs from user renames the account in the same update.
                zalviroUserWcf.UserName = newUser;
                zalviroUserWcf.UserLastName = lastName;
                // The company argument fills both the record's company and the lookup key.
                zalviroUserWcf.UserCompany = company;
                zalviroUserWcf.UserPwd = password;
                zalviroUserWcf.IsActive = bActive;
                zalviroUserWcf.IsCal = bCal;
                zalviroUserWcf.IsWebBuilderUser = bWebBuilder;
                RenewChannelIfFaulted();

                m_pipeProxy.UpdateUser(company, user, zalviroUserWcf);
            }
            catch (System.Exception ex)
            {
                string exMsg = ex.Message;
                throw ex;
            }
        }

        /// <summary>
        /// Deletes a user
        /// </summary>
        /// <param name="company">Related company (empty is none)</param>
        /// <param name="user">The user being deleted</param>
        /// <returns></returns>
		public bool RemoveUser(string company, string user) 
		{
            try
            {
                if (!m_bConnected) CheckConnection();

                RenewChannelIfFaulted();
                return m_pipeProxy.RemoveUser(company, user);
            }
            catch (System.Exception ex)
            {
                string exMsg = ex.Message;
                throw ex;
            }
        }

        #endregion
        
        #region Data Sources

        /// <summary>
        /// Sets a user datasource login
        /// </summary>
        /// <param name="company">Related company (empty is none)</param>
        /// <param name="user">The user</param>
        /// <param name="datasource">The datasource</param>
        /// <param name="dsLogin">Environnement login</param>
        /// <param name="dsPwd">Environnement password</param>
        public void SetUserLoginDataSource(string company, string user, string datasource, string dsLogin, string dsPwd) 
		{
			try
			{
                if (!m_bConnected) CheckConnection();

                RenewChannelIfFaulted();
                m_pipeProxy.SetUserLoginDataSource(company, user, datasource, dsLogin, dsPwd);
			}
            catch (System.Exception ex)
            {
                string exMsg = ex.Message;
                throw ex;
            }
		}

        /// <summary>
        /// Restore the datasource
        /// </summary>
        /// <param name="company">Related company (empty is none)</param>
        /// <param name="user">The user</param>
        /// <param name="datasource">The datasource</param>
        /// <param name="dsLogin">Environnement login</param>
        /// <param name="dsPwd">Environnement password</param>
        public void RestoreUserLoginDataSource(string company, string user, string datasource, string dsLogin, string dsPwd) 
		{
			try
			{
                if (!m_bConnected) CheckConnection();

                RenewChannelIfFaulted();
                m_pipeProxy.RestoreUserLoginDataSource(company, user, datasource, dsLogin, dsPwd);
			}
            catch (System.Exception ex)
            {
                string exMsg = ex.Message;
                throw ex;
            }
		}

        /// <summary>
        /// Retrieves the user datasource logins
        /// </summary>
        /// <param name="company">Related company (empty is none)</param>
        /// <param name="user">The user</param>
        /// <returns></returns>
        public ICnDDSLogin[] GetUserDataSourceLogins(string company, string user) 
		{
			try
			{
                if (!m_bConnected) CheckConnection();

                ICnDDSLogin[] usersDSLogins;
                List<CnDDSLogin> listDSLogins = new List<CnDDSLogin>();
                RenewChannelIfFaulted();
                var dsLogin_wcfs = m_pipeProxy.GetUserDataSourceLogins(company, user);

                foreach (var dsLogin_wcf in dsLogin_wcfs)
                    listDSLogins.Add(new CnDDSLogin(company, user, dsLogin_wcf.Datasource, dsLogin_wcf.DSLogin, dsLogin_wcf.DSPassword));

                usersDSLogins = listDSLogins.ToArray();

                return usersDSLogins;
            }
			catch (System.Exception ex)
			{
                string exMsg = ex.Message;
                throw ex;
			}
        }

        /// <summary>
        /// Retrieves all the datasource logins
        /// </summary>
        /// <param name="company">Company (empty is none)</param>
        /// <returns></returns>
        public ICnDDSLogin[] GetUsersDataSourceLogins(string company)
        {
            try
            {
                if (!m_bConnected) CheckConnection();

                ICnDDSLogin[] usersDSLogins;
                List<CnDDSLogin> listDSLogins = new List<CnDDSLogin>();
                RenewChannelIfFaulted();
                var dsLogin_wcfs = m_pipeProxy.GetUsersDataSourceLogins(company);

                foreach (var dsLogin_wcf in dsLogin_wcfs)
                    listDSLogins.Add(new CnDDSLogin(dsLogin_wcf.Company, dsLogin_wcf.UserID, dsLogin_wcf.Datasource, dsLogin_wcf.DSLogin, dsLogin_wcf.DSPassword));

                usersDSLogins = listDSLogins.ToArray();

                return usersDSLogins;
            }
            catch (System.Exception ex)
            {
                string exMsg = ex.Message;
                throw ex;
            }
        }

        /// <summary>
        /// Check if the datasource login exists
        /// </summary>
        /// <param name="company">Company (empty is none)</param>
        /// <param name="user">The user</param>
        /// <param name="datasource">The datasource</param>
        /// <returns></returns>
        public bool UserDataSourceLoginExists(string company, string user, string datasource)
        {
            try
            {
                if (!m_bConnected) CheckConnection();

                RenewChannelIfFaulted();
                return m_pipeProxy.UserDataSourceLoginExists(company, user, datasource);
            }
            catch (System.Exception ex)
            {
                string exMsg = ex.Message;
                throw ex;
            }
        }

        /// <summary>
        /// Get the datasource login for the user
        /// </summary>
        /// <param name="company">Company (empty is none)</param>
        /// <param name="user">The user</param>
        /// <param name="datasource">The datasource</param>
        /// <returns></returns>
        public ICnDDSLogin GetUserDataSourceLogin(string company, string user, string datasource)
        {
            try
            {
                if (!m_bConnected) CheckConnection();

                RenewChannelIfFaulted();
                var dsLogin_wcf = m_pipeProxy.GetUserDataSourceLogin(company, user, datasource);

                return new CnDDSLogin(company, user, dsLogin_wcf.Datasource, dsLogin_wcf.DSLogin, dsLogin_wcf.DSPassword);
            }
            catch (System.Exception ex)
            {
                string exMsg = ex.Message;
                throw ex;
            }
        }

        /// <summary>
        /// Deletes the datasource login of the user
        /// </summary>
        /// <param name="company">Company (empty is none)</param>
        /// <param name="user">The user</param>
        /// <param name="datasource">The datasource to be deleted</param>
        /// <returns></returns>
		public bool RemoveUserLoginDataSource(string company, string user, string datasource) 
		{
            try
            {
                if (!m_bConnected) CheckConnection();

                RenewChannelIfFaulted();
                return m_pipeProxy.RemoveUserLoginDataSource(company, user, datasource);
            }
            catch (System.Exception ex)
            {
                string exMsg = ex.Message;
                throw ex;
            }
        }

        /// <summary>
        /// Update the datasource logins
        /// </summary>
        /// <param name="company">Company (empty is none)</param>
        /// <param name="user">The user</param>
        /// <param name="dsLogins">The list of datasource logins</param>
        public void SetUserLogins(string company, string user, ICnDDSLogin[] dsLogins)
        {
            try
            {
                if (!m_bConnected) CheckConnection();

                List<CnDDSLogin_wcf> listDSLogins_wcf = new List<CnDDSLogin_wcf>();
                CnDDSLogin_wcf dsLogin_wcf;

                // A null array throws here and surfaces through the catch below; an empty array
                // sends an empty list.
                foreach (ICnDDSLogin dsLogin in dsLogins)
                {
                    dsLogin_wcf = new CnDDSLogin_wcf();
                    // The user argument is stamped on every entry, so any user set on the incoming
                    // logins is ignored; company is not copied.
                    dsLogin_wcf.UserID = user;
                    dsLogin_wcf.Datasource = dsLogin.Datasource;
                    dsLogin_wcf.DSLogin = dsLogin.DSLogin;
                    dsLogin_wcf.DSPassword = dsLogin.DSPassword;

                    listDSLogins_wcf.Add(dsLogin_wcf);
                }

                RenewChannelIfFaulted();
                m_pipeProxy.SetUserLogins(company, user, listDSLogins_wcf.ToArray());
            }
            catch (System.Exception ex)
            {
                string exMsg = ex.Message;
                throw ex;
            };
        }

        #endregion
        
        #region More Users Information

        /// <summary>
        /// Gets the list of Windows user groups
        /// </summary>
        /// <param name="company">Company (empty is none)</param>
        /// <param name="user">The user</param>
        /// <returns></returns>
        public string[] GetWindowsUserGroups(string company, string user)
        {
            try
            {
                if (!m_bConnected) CheckConnection();

                RenewChannelIfFaulted();
                return m_pipeProxy.GetWindowsUserGroups(company, user);
            }
            catch (System.Exception ex)
            {
                string exMsg = ex.Message;
                throw ex;
            }
        }

        /// <summary>
        /// Gets the Windows user secure groups
        /// </summary>
        /// <param name="company">Company (empty is none)</param>
        /// <param name="user">The user</param>
        /// <returns></returns>
        public string GetWindowsUserSecureGroups(string company, string user)
        {
            try
            {
                if (!m_bConnected) CheckConnection();

                RenewChannelIfFaulted();
                return m_pipeProxy.GetWindowsUserSecureGroups(company, user);
            }
            catch (System.Exception ex)
            {
                string exMsg = ex.Message;
                throw ex;
            }
        }

        /// <summary>
        /// Returns the number of declared connect users
        /// </summary>
        /// <param name="company">Company (empty is none)</param>
        /// <returns></returns>
        public int GetNumberOfDeclaredConnectUsers(string company) 
		{	
			try
			{
                if (!m_bConnected) CheckConnection();

                RenewChannelIfFaulted();
                return m_pipeProxy.GetNumberOfDeclaredConnectUsers(company);
            }
			catch (System.Exception ex)
			{
                string exMsg = ex.Message;
                throw ex;
			}
		}
		
        /// <summary>
        /// Retrieves the users with a datasource without passwords.
        /// </summary>
        /// <param name="company">Company (empty is none)</param>
        /// <returns></returns>
        public string[] GetUsersWithNoPassForReachableDataSource(string company)
        {
            try
            {
                if (!m_bConnected) CheckConnection();

                RenewChannelIfFaulted();
                return m_pipeProxy.GetUsersWithNoPassForReachableDataSource(company);
            }
            catch (System.Exception ex)
            {
                string exMsg = ex.Message;
                throw ex;
            }
        }

        /// <summary>
        /// Retrieves not grouped users.
        /// </summary>
        /// <param name="company">Company (empty is none)</param>
        /// <returns></returns>
        public string[] GetUsersNotInGroup(string company)
        {
            try
            {
                if (!m_bConnected) CheckConnection();

                RenewChannelIfFaulted();
                return m_pipeProxy.GetUsersNotInGroup(company);
            }
            catch (System.Exception ex)
            {
                string exMsg = ex.Message;
                throw ex;
            }
        }

        /// <summary>
        /// List users with groups
        /// </summary>
        /// <param name="company">Company (empty is none)</param>
        /// <returns></returns>
        public string[] ListUserAndGroup(string company)
        {
            try
            {
                if (!m_bConnected) CheckConnection();

                RenewChannelIfFaulted();
                return m_pipeProxy.ListUserAndGroup(company);
            }
            catch (System.Exception ex)
            {
                string exMsg = ex.Message;
                throw ex;
            }

        }

        #endregion

        /// <summary>
        /// Replaces a faulted channel so that the next operation can reach the service again
        /// </summary>
        private void RenewChannelIfFaulted()
        {
            ICommunicationObject channel = m_pipeProxy as ICommunicationObject;
            if (channel == null || channel.State != CommunicationState.Faulted) return;
            channel.Abort();
            if (m_pipeFactory != null && m_pipeFactory.State == CommunicationState.Opened) m_pipeProxy = m_pipeFactory.CreateChannel();
            else CheckConnection();
        }

        /// <summary>
        /// Dispose method to the ZalviRoDriver
        /// </summary>
        public void Dispose()
        {
            // Nothing is released unless a proxy exists, so a factory created without a proxy is
            // left as is.
            if (m_pipeProxy != null)
            {
                if (m_pipeFactory != null)
                {
                    try
                    {
                        // Close can throw when the channel has faulted; Abort then tears the
                        // factory down without waiting.
                        m_pipeFactory.Close();
                    }
                    catch (System.ServiceModel.CommunicationException)
                    {
                        m_pipeFactory.Abort();
                    }
                    catch (System.TimeoutException)
                    {
                        m_pipeFactory.Abort();
                    }
                    // Both fields are cleared so that a later CheckConnection or InitConnection
                    // builds a fresh pair.
                    m_pipeFactory = null;                    
                }
                m_pipeProxy = null;
            }
        }
    }
}
