/*
 * Exposes the user-management operations of a secure WCF service on the local machine to COM
 * clients, turning each call into a net.tcp request and each reply into interop objects. One of
 * three connect methods builds a ChannelFactory and proxy. InitConnection also attaches an
 * authentication behavior that later lazy reconnects reuse, while the public CheckConnection
 * clears it. Every operation checks m_bConnected, connects on demand and forwards its arguments to
 * m_proxy; on any exception it clears the flag and rethrows a wrapped Exception that names the
 * method. Dispose closes the factory and also runs before every reconnect, so the object holds at
 * most one factory and one proxy.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;

using Microsoft.Win32;

using ZalviRo.Core.Exceptions;
using ZalviRo.Driver.Service;
using c = ZalviRo.Configuration;
using w = ZalviRo.Driver.WCF;
using wSecure = ZalviRo.Driver.WCF.Secure;
using interop = ZalviRo.Driver.Interop.Secure;
using interopBase = ZalviRo.Driver.Interop;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// The fixed Guid is the COM class identity clients bind to. The base class supplies the
    /// disposable pattern that Dispose overrides below.
    /// </summary>
    [ComVisible(true)]
    [Guid("322244CD-1681-4270-B89A-CF355DFB0B19")]
    public class ZalviroUsersManagement : ZalviRoDriverInteropDisposableBase, IUsersManagement
    {
        #region Private Fields
        /// <summary>
        /// Factory for the current channel. It is replaced on each connect and closed by Dispose.
        /// It is passed by ref to Common.OpenChannel, so that helper can replace the instance
        /// stored here.
        /// </summary>
        ChannelFactory<wSecure.IUsers> m_channelFactory = null;
        /// <summary>
        /// Proxy that every operation calls through. Dispose nulls it, and a non-null value is what
        /// makes the connect methods and Dispose tear down the previous channel.
        /// </summary>
        wSecure.IUsers m_proxy = null;
        #endregion

        #region Protected field
        /// <summary>
        /// Set true only after a channel exists, cleared when a call fails. Each operation checks
        /// it and connects on demand.
        /// </summary>
        protected bool m_bConnected = false;
        // the user InitConnection connected as, kept when a faulted or failed channel is made again
        ZalviRo.Driver.Service.ZalviRoAuthentBehavior m_authBehavior;
        #endregion

        #region WCF specifications
        /// <summary>
        /// Connects with no authentication behavior. It also drops any behavior stored by
        /// InitConnection, so later lazy reconnects through CheckConnection() go out without one
        /// until InitConnection runs again.
        /// </summary>
        public void CheckConnection(string dvUser)
        {
            // The flag is cleared first so that, if the connect below throws, the object reads as
            // disconnected and the next operation tries again.
            m_bConnected = false;
            m_authBehavior = null;
            // An existing channel is torn down before a new factory is built. Dispose also runs
            // base.Dispose, so every reconnect passes through the base cleanup.
            if (m_proxy != null)
                Dispose();
            try
            {
                // Read inside the try, so a port that cannot be read comes out as the
                // ZalviRoDriverException below, like a binding error.
                int nPort = WCF.UserManagementService.ReadZalviRoLogPort(true).Value;
                //Binding
                NetTcpBinding tcpBinding = new NetTcpBinding();
                // Lifts the receive limit to the largest int, up from the NetTcpBinding default of
                // 65,536 bytes, so large replies such as a full user list are not rejected.
                tcpBinding.MaxReceivedMessageSize = int.MaxValue;
                // In request-reply calls SendTimeout bounds the whole operation, reply included,
                // so a slow service fails the call after this network timeout.
                tcpBinding.SendTimeout = Common.ReadNetworkTimeout();
                //Endpoint
                EndpointAddress edAddress = new EndpointAddress("net.tcp://127.0.0.1:" + nPort + "/ZalviRoDriverService/Secure/Users");
                m_channelFactory = new ChannelFactory<wSecure.IUsers>(tcpBinding, edAddress);
                // Once the channel is open, a Faulted handler clears the flag, so a channel that
                // faults between calls makes the next operation reconnect instead of calling a
                // dead proxy.
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception ex)
            {
                // Tears down whatever part of the channel was built. The original exception
                // travels as the inner exception of the ZalviRoDriverException.
                Dispose();
                throw new ZalviRoDriverException(@"An exception occured occured when connecting to the Brambleworth DAL Service", ex);
            }
            // Reached only when the whole try succeeded, so the flag never reads true for a
            // half-built channel.
            m_bConnected = true;
        }

        /// <summary>
        /// Lazy connect used by every operation when m_bConnected is false. It attaches the
        /// ZalviRoAuthentBehavior of an earlier InitConnection only, so a reconnect made here
        /// keeps its user and connection id.
        /// </summary>
        protected void CheckConnection()
        {
            // Cleared before anything else so that a failed reconnect leaves the object marked as
            // disconnected.
            m_bConnected = false;
            if (m_proxy != null)
                Dispose();
            try
            {
                //Binding
                NetTcpBinding tcpBinding = new NetTcpBinding();
                tcpBinding.MaxReceivedMessageSize = int.MaxValue;
                // Same binding settings as the other two connect methods; all three build their
                // binding separately, so a change to one must be repeated in the others.
                tcpBinding.SendTimeout = Common.ReadNetworkTimeout();
                //Endpoint
                int nPort = WCF.UserManagementService.ReadZalviRoLogPort(true).Value;
                // Same loopback address as the other connect methods, built here with
                // string.Format. Keep all three in step when the host or path changes.
                EndpointAddress edAddress = new EndpointAddress(string.Format(@"net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/Users", nPort));
                m_channelFactory = new ChannelFactory<wSecure.IUsers>(tcpBinding, edAddress);
                // The stored behavior is added to each new factory, so the same instance, with the
                // user and id given to InitConnection, is reused across reconnects. When it is
                // null the channel carries no authentication behavior.
                if (m_authBehavior != null) m_channelFactory.Endpoint.Behaviors.Add(m_authBehavior);
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception ex)
            {
                // When this lazy connect fails inside an operation, that operation's catch
                // receives the ZalviRoDriverException and wraps it again in its own plain
                // Exception.
                Dispose();
                throw new ZalviRoDriverException(@"An exception occured when connecting to the Brambleworth DAL Service", ex);
            }
            m_bConnected = true;
        }

        /// <summary>
        /// The only connect path that sends dvUser and cnxId, through ZalviRoAuthentBehavior. Call
        /// it before any operation that needs them, because an operation that finds no connection
        /// reconnects without them.
        /// </summary>
        public void InitConnection(string dvUser, string cnxId)
        {
            // Like the other connect methods, this clears the flag and drops any open channel
            // before building a new one.
            m_bConnected = false;
            if (m_proxy != null)
                Dispose();
            try
            {
                //Binding
                NetTcpBinding tcpBinding = new NetTcpBinding();
                tcpBinding.MaxReceivedMessageSize = int.MaxValue;
                tcpBinding.SendTimeout = Common.ReadNetworkTimeout();
                //Endpoint
                int nPort = WCF.UserManagementService.ReadZalviRoLogPort(true).Value;
                EndpointAddress edAddress = new EndpointAddress(@"net.tcp://127.0.0.1:" + nPort + @"/ZalviRoDriverService/Secure/Users");
                m_channelFactory = new ChannelFactory<wSecure.IUsers>(tcpBinding, edAddress);
                // The behavior carrying dvUser and cnxId is added before the channel opens,
                // because a factory's endpoint description must be complete before it is opened.
                ZalviRoAuthentBehavior newInspector = new ZalviRoAuthentBehavior(dvUser, cnxId);
                m_channelFactory.Endpoint.Behaviors.Add(newInspector);
                // Stored before OpenChannel, so it is kept even if opening fails below, since
                // Dispose does not clear it. A later lazy connect then attaches it.
                m_authBehavior = newInspector;
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception ex)
            {
                Dispose();
                throw new ZalviRoDriverException(@"An exception occured when connecting to the Brambleworth DAL Service", ex);
            }
            m_bConnected = true;
        }
        #endregion

        #region Users management
        public IZalviRoUser[] GetUsers(string company)
        {
            try
            {
                // When tracing is off the using statement gets null, which C# allows and which
                // skips disposal. Otherwise the TraceCurrentMethod object spans the whole call,
                // including any reconnect.
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    // Connects lazily. A failed call clears the flag, so the next call connects
                    // again (a lost connection is not reused).
                    if (!m_bConnected)
                        CheckConnection();
                    List<ZalviRoUser> luser = new List<ZalviRoUser>();
                    // If the service returns null, the foreach below throws
                    // NullReferenceException, which the catch wraps like any other failure. An
                    // empty array gives an empty result.
                    wSecure.ZalviRoUser_wcf[] rUsers = m_proxy.GetUsers(company);
                    foreach (wSecure.ZalviRoUser_wcf user in rUsers)
                        luser.Add(new ZalviRoUser(user.UserName, user.UserCompany, user.UserLastName, user.UserPwd, user.IsActive, user.IsCal, user.IsWebBuilderUser));
                    return luser.ToArray();
                }
            }
            catch (Exception ex)
            {
                // Any failure marks the connection as lost, whether a lazy connect, a service
                // fault or a conversion error, so the next call builds a fresh channel.
                m_bConnected = false;
                string m = ex.Message;
                // Rethrown as a plain Exception whose message starts with the callee string built
                // from the method and class names, followed by the GetMessage text. The original
                // is kept as InnerException, so callers cannot catch ZalviRoDriverException by
                // type here.
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public IZalviRoUser GetUser(string company, string user)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    // The reply is turned into a ZalviRoUser field by field. The interop object
                    // holds no reference to the wire record.
                    wSecure.ZalviRoUser_wcf rUser = m_proxy.GetUser(company, user);
                    // A null reply throws NullReferenceException here, so the caller gets the
                    // wrapped exception, never a null user.
                    return new ZalviRoUser(rUser.UserName, rUser.UserCompany, rUser.UserLastName, rUser.UserPwd, rUser.IsActive, rUser.IsCal, rUser.IsWebBuilderUser);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public bool UserExists(string company, string user)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    // The boolean comes straight from the service, and a failed call throws rather
                    // than returning false, so false only ever means the service answered false.
                    return m_proxy.UserExists(company, user);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public bool IsUserAdmin(string company, string user)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    // As with UserExists, a connection problem throws and never reads as a
                    // non-admin answer.
                    return m_proxy.IsUserAdmin(company, user);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public void AddNewUser(string company, string user, string lastName, string password, bool bActive, bool bCal, bool bWebBuilder)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    // All seven values pass through unchanged, and this layer checks none of them.
                    m_proxy.AddNewUser(company, user, lastName, password, bActive, bCal, bWebBuilder);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public void RestoreUser(string company, string user, string lastName, string password, bool bActive, bool bCal, bool bWebBuilder)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    // Takes the same arguments as AddNewUser and sends them to the service's
                    // RestoreUser operation.
                    m_proxy.RestoreUser(company, user, lastName, password, bActive, bCal, bWebBuilder);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        /// <summary>
        /// `user` picks the record to change. The wire UserName is set from zalviroUser.UserID, so
        /// a different ID there renames the user. The company sent in the record comes from
        /// zalviroUser, not from `company`.
        /// </summary>
        public void UpdateUser(string company, string user, ZalviRoUser zalviroUser)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    // A fresh wire record is filled on each call because the proxy takes
                    // ZalviRoUser_wcf, not the interop type. A null zalviroUser throws while it is
                    // being copied and reaches the caller wrapped.
                    wSecure.ZalviRoUser_wcf zalviro_user = new wSecure.ZalviRoUser_wcf();
                    zalviro_user.UserName = zalviroUser.UserID;
                    zalviro_user.UserLastName = zalviroUser.UserLastName;
                    zalviro_user.UserCompany = zalviroUser.UserCompany;
                    zalviro_user.UserPwd = zalviroUser.UserPwd;
                    zalviro_user.IsActive = zalviroUser.IsActive;
                    zalviro_user.IsCal = zalviroUser.IsCal;
                    zalviro_user.IsWebBuilderUser = zalviroUser.IsWebBuilderUser;
                    // The selector pair company and user goes separately from the record, so the
                    // service gets both which user to change and the new values.
                    m_proxy.UpdateUser(company, user, zalviro_user);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        /// <summary>
        /// Flat-argument form of UpdateUser. newUser becomes the wire UserName, so a value
        /// different from user renames the record, and company both selects the record and becomes
        /// its company.
        /// </summary>
        public void UpdateUser(string company, string user, string newUser, string lastName, string password, bool bActive, bool bCal, bool bWebBuilder)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    wSecure.ZalviRoUser_wcf zalviro_user = new wSecure.ZalviRoUser_wcf();
                    zalviro_user.UserName = newUser;
                    zalviro_user.UserLastName = lastName;
                    zalviro_user.UserCompany = company;
                    zalviro_user.UserPwd = password;
                    zalviro_user.IsActive = bActive;
                    zalviro_user.IsCal = bCal;
                    zalviro_user.IsWebBuilderUser = bWebBuilder;
                    m_proxy.UpdateUser(company, user, zalviro_user);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public bool RemoveUser(string company, string user)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    // The service's result is returned as it comes, and a transport failure throws
                    // instead of giving false.
                    return m_proxy.RemoveUser(company, user);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public void SetUserLoginDataSource(string company, string user, string datasource, string dsLogin, string dsPwd)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    // The data source login and password are forwarded as given, and this object
                    // keeps no copy of them.
                    m_proxy.SetUserLoginDataSource(company, user, datasource, dsLogin, dsPwd);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public void RestoreUserLoginDataSource(string company, string user, string datasource, string dsLogin, string dsPwd)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    // Same arguments as SetUserLoginDataSource, sent to the service's restore
                    // operation.
                    m_proxy.RestoreUserLoginDataSource(company, user, datasource, dsLogin, dsPwd);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public ICnDDSLogin[] GetUserDataSourceLogins(string company, string user)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    // Each returned login is stamped with the company and user passed in, not with
                    // values from the reply, because the request covers one user.
                    List<CnDDSLogin> lDsLogin = new List<CnDDSLogin>();
                    wSecure.CnDDSLogin_wcf[] rDSLogins = m_proxy.GetUserDataSourceLogins(company, user);
                    foreach (wSecure.CnDDSLogin_wcf dsLogin in rDSLogins)
                        lDsLogin.Add(new CnDDSLogin(company, user, dsLogin.Datasource, dsLogin.DSLogin, dsLogin.DSPassword));
                    return lDsLogin.ToArray();
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public ICnDDSLogin[] GetUsersDataSourceLogins(string company)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    List<CnDDSLogin> lDsLogin = new List<CnDDSLogin>();
                    wSecure.CnDDSLogin_wcf[] rDSLogins = m_proxy.GetUsersDataSourceLogins(company);
                    // Unlike GetUserDataSourceLogins, company and user come from each reply
                    // record, because one company-wide call returns the logins of many users.
                    foreach (wSecure.CnDDSLogin_wcf dsLogin in rDSLogins)
                        lDsLogin.Add(new CnDDSLogin(dsLogin.Company, dsLogin.UserID, dsLogin.Datasource, dsLogin.DSLogin, dsLogin.DSPassword));
                    return lDsLogin.ToArray();
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public bool UserDataSourceLoginExists(string company, string user, string datasource)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    // Only a service answer gives false; any failure throws and is wrapped.
                    return m_proxy.UserDataSourceLoginExists(company, user, datasource);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public ICnDDSLogin GetUserDataSourceLogin(string company, string user, string datasource)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    wSecure.CnDDSLogin_wcf rDSLogin = m_proxy.GetUserDataSourceLogin(company, user, datasource);
                    // Company and user come from the arguments. A null reply throws here and is
                    // wrapped, so no null login is ever returned.
                    return new CnDDSLogin(company, user, rDSLogin.Datasource, rDSLogin.DSLogin, rDSLogin.DSPassword);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public bool RemoveUserLoginDataSource(string company, string user, string datasource)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    // The service's boolean is returned unchanged.
                    return m_proxy.RemoveUserLoginDataSource(company, user, datasource);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public void SetUserLogins(string company, string user, ICnDDSLogin[] dsLogins)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    // Each interop login becomes a wire record whose UserID is always the user
                    // argument, whatever user the input login names. Company is not copied into
                    // the records and goes only as the call argument. A null dsLogins throws in
                    // the foreach and is wrapped, while an empty array sends an empty array.
                    List<wSecure.CnDDSLogin_wcf> lDS = new List<wSecure.CnDDSLogin_wcf>();
                    foreach (ICnDDSLogin dsLogin in dsLogins)
                    {
                        wSecure.CnDDSLogin_wcf newDS = new wSecure.CnDDSLogin_wcf();
                        newDS.UserID = user;
                        newDS.Datasource = dsLogin.Datasource;
                        newDS.DSLogin = dsLogin.DSLogin;
                        newDS.DSPassword = dsLogin.DSPassword;
                        lDS.Add(newDS);
                    }
                    // The whole set goes in one call, so the service receives all the logins
                    // together rather than one request per login.
                    m_proxy.SetUserLogins(company, user, lDS.ToArray());
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public string[] GetWindowsUserGroups(string company, string user)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    // The array passes through without conversion, as do the plain results of the
                    // methods below.
                    return m_proxy.GetWindowsUserGroups(company, user);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public string GetWindowsUserSecureGroups(string company, string user)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    // Returns a single string, unlike the array from GetWindowsUserGroups; the
                    // service decides its content.
                    return m_proxy.GetWindowsUserSecureGroups(company, user);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public int GetNumberOfDeclaredConnectUsers(string company)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    // The count comes straight from the service, and a failed call throws rather
                    // than returning zero.
                    return m_proxy.GetNumberOfDeclaredConnectUsers(company);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public string[] GetUsersWithNoPassForReachableDataSource(string company)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    // The names are returned exactly as the service lists them.
                    return m_proxy.GetUsersWithNoPassForReachableDataSource(company);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public string[] GetUsersNotInGroup(string company)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    // Pass-through like the other company-wide lists, with the same reconnect and
                    // wrapping.
                    return m_proxy.GetUsersNotInGroup(company);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }

        public string[] ListUserAndGroup(string company)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();
                    // Pass-through; the service decides how users and groups appear in the
                    // returned strings.
                    return m_proxy.ListUserAndGroup(company);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string m = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + @", " + ex.GetMessage(true, 5, true, true), ex);
            }
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Every connect method also calls this before reconnecting and on its failure path, so it
        /// must leave the object ready for a new connect, with fields nulled and the flag cleared.
        /// </summary>
        public override void Dispose()
        {
            using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
            {
                // The factory is closed only when a proxy exists. With no proxy this goes straight
                // to clearing the flag and base.Dispose.
                if (m_proxy != null)
                {
                    if (m_channelFactory != null)
                    {
                        try
                        {
                            // Closing the factory also closes the channels it created. Close can
                            // throw CommunicationException or TimeoutException on a faulted or
                            // slow channel, and Abort then drops it without the graceful
                            // handshake. Other exceptions escape Dispose.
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
                        // Nulled after Close or Abort, so a second Dispose leaves it alone.
                        m_channelFactory = null;
                    }
                    m_proxy = null;
                }
                // Cleared on every path, so an operation after Dispose reconnects through
                // CheckConnection() instead of using the dropped proxy.
                m_bConnected = false;
                // Runs on every call, including each internal reconnect, not only when the client
                // disposes the object.
                base.Dispose();
            }
        }
        #endregion
    }
}
