using System;
using System.Security;
using System.Runtime.InteropServices;
using System.Reflection;
using System.ServiceModel;
using System.ServiceModel.Description;
using ZalviRo.Core.Exceptions;
using ZalviRo.Driver.WCF;
using ZalviRo.Driver.WCF.Secure;
using ZalviRo.Driver.Service;
using ZalviRo.Configuration;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// ComVisible together with the fixed Guid gives COM clients a stable class ID, so changing the
    /// Guid breaks clients registered against the current one.
    /// </summary>
    [ComVisible(true)]
    [Guid("DD3A0C84-CFEF-485E-8204-8974832B6765")]
    public class ZalviroSecureManagement : ZalviRoDriverInteropDisposableBase, ISecureManagement
    {
        #region [=== Members ===]
        /// <summary>
        /// Owns the channel. Closing it in Dispose also closes every channel it created, including
        /// m_proxy.
        /// </summary>
        private ChannelFactory<ISecure> m_channelFactory = null;
        /// <summary>
        /// Created from m_channelFactory. The connect methods and Dispose set and clear both
        /// references together.
        /// </summary>
        private ISecure m_proxy = null;

        /// <summary>
        /// Set only after a channel was created. Every operation checks it and connects through
        /// CheckConnection() when it is false. Dispose, a faulted channel and a failed call reset it.
        /// </summary>
        protected bool m_bConnected = false;
        // the user InitConnection connected as, kept when a faulted channel is made again
        ZalviRo.Driver.Service.ZalviRoAuthentBehavior m_authBehavior;
        #endregion

        #region [=== Public methods ===]

        #region [--- Connection ---]
        public void CheckConnection(string dvUser)
        {
            // Clearing m_authBehavior means that later reconnects made by the operations through
            // the protected overload carry no user or connection IDs until InitConnection runs
            // again.
            m_bConnected = false;
            m_authBehavior = null;
            // When a proxy exists, Dispose closes its factory and clears both references before a
            // new channel is built; with no proxy nothing needs closing.
            if (m_proxy != null) Dispose();

            try
            {
                NetTcpBinding binding = new NetTcpBinding();
                // Lifts WCF's default limit of 65,536 bytes per received message, so large replies
                // are not rejected for their size.
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                binding.SendTimeout = Common.ReadNetworkTimeout();

                // If the port comes back null, logPort.Value throws InvalidOperationException, and
                // the catch below turns it into a ZalviRoDriverException.
                int? logPort = UserManagementService.ReadZalviRoLogPort(true);

                // Add IP address for localhost and port for communication with service
                EndpointAddress endpointAddress = new EndpointAddress("net.tcp://127.0.0.1:" + logPort.Value + "/ZalviRoDriverService/Secure");
                m_channelFactory = new ChannelFactory<ISecure>(binding, endpointAddress);

                // Create the channel
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception exSrvc)
            {
                // If the proxy was already created, Dispose closes its factory and clears both
                // fields; m_bConnected stays false in either case.
                Dispose();
                // Callers receive a ZalviRoDriverException with the WCF error as its inner
                // exception.
                throw new ZalviRoDriverException("An exception occured when connecting to the Globex DAL Service", exSrvc);
            }
            // Reached only when every step above succeeded, and this is the one place that marks
            // the connection usable; the Faulted handler attached above can later set it back to
            // false.
            m_bConnected = true;

        }

        /// <summary>
        /// Used by the operations to connect on first use. It takes the same steps as the public
        /// overload and attaches the user and connection IDs of an earlier InitConnection only.
        /// </summary>
        protected void CheckConnection()
        {
            m_bConnected = false;
            // Dispose leaves m_authBehavior untouched, so the IDs from InitConnection survive this
            // teardown and are added again below.
            if (m_proxy != null) Dispose();

            try
            {
                NetTcpBinding binding = new NetTcpBinding();
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                binding.SendTimeout = Common.ReadNetworkTimeout();

                int? logPort = UserManagementService.ReadZalviRoLogPort(true);

                // Add IP address for localhost and port for communication with service
                EndpointAddress endpointAddress = new EndpointAddress("net.tcp://127.0.0.1:" + logPort.Value + "/ZalviRoDriverService/Secure");
                m_channelFactory = new ChannelFactory<ISecure>(binding, endpointAddress);
                // The same behaviour instance goes onto each new factory, and it has to be added
                // before OpenChannel, because a factory reads its endpoint behaviours when it
                // opens.
                if (m_authBehavior != null) m_channelFactory.Endpoint.Behaviors.Add(m_authBehavior);

                // Create the channel
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception exSrvc)
            {
                Dispose();
                // Failures surface as ZalviRoDriverException, the same as in the public overload;
                // when an operation triggered the reconnect, that operation's catch wraps it once
                // more in a plain Exception.
                throw new ZalviRoDriverException("An exception occured when connecting to the Globex DAL Service", exSrvc);
            }
            // Only a full success sets the flag, so a failed reconnect leaves every later
            // operation trying to connect again.
            m_bConnected = true;

        }

        /// <summary>
        /// Connects like CheckConnection, but also attaches dvUser and cnxId to the endpoint
        /// through ZalviRoAuthentBehavior.
        /// </summary>
        public void InitConnection(string dvUser, string cnxId)
        {
            m_bConnected = false;
            // Any existing channel, with or without IDs, is torn down first, so calling
            // InitConnection again replaces the identity the connection uses.
            if (m_proxy != null) Dispose();

            try
            {
                NetTcpBinding binding = new NetTcpBinding();
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                binding.SendTimeout = Common.ReadNetworkTimeout();

                int? logPort = UserManagementService.ReadZalviRoLogPort(true);

                // Add IP address for localhost and port for communication with service
                EndpointAddress endpointAddress = new EndpointAddress("net.tcp://127.0.0.1:" + logPort.Value + "/ZalviRoDriverService/Secure");
                m_channelFactory = new ChannelFactory<ISecure>(binding, endpointAddress);

                // Add User and Conn IDs for the service
                ZalviRoAuthentBehavior endPointBehavior = new ZalviRoAuthentBehavior(dvUser, cnxId);
                m_channelFactory.Endpoint.Behaviors.Add(endPointBehavior);
                // Stored only after the behaviour was added to the factory; if OpenChannel then
                // fails, the catch disposes the channel but m_authBehavior still holds these IDs
                // for the next reconnect.
                m_authBehavior = endPointBehavior;

                // Create the channel
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception exSrvc)
            {
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Globex DAL Service", exSrvc);
            }
            // From here on, operations use this authenticated channel until a fault or a failed
            // call clears the flag.
            m_bConnected = true;

        }
        #endregion

        #region [--- Stored procedures calls ---]
        public void ApplySecurity()
        {
            try
            {
                // When TraceCallMode is None, the using variable is null and the callee string is
                // never built; a using block over null disposes nothing, so tracing then costs
                // only the mode check.
                using (TraceCurrentMethod tcm = Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    // This connects through the protected overload, so a connection made here
                    // carries the user and connection IDs of an earlier InitConnection only.
                    if (!m_bConnected) CheckConnection();
                    // If CheckConnection threw, this call is never reached and the catch below
                    // handles the ZalviRoDriverException instead.
                    m_proxy.ApplySecurity();
                }
            }
            catch (Exception e)
            {
                // Clearing the flag makes the next operation call CheckConnection, which disposes
                // this channel and opens a new one, even when the service itself and not the
                // transport raised the error.
                m_bConnected = false;
                string sTrace = e.Message;
                // The new message is the callee string, a comma and a space, then the text
                // e.GetMessage() returns, and the original exception travels along as
                // InnerException.
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e));
            }
        }

        /// <summary>
        /// Follows the same connect, call and wrap steps as ApplySecurity, and sends flags to the
        /// service exactly as given.
        /// </summary>
        public void UpdateSecureDatFiles(UpdateFlags flags)
        {
            try
            {
                using (TraceCurrentMethod tcm = Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected) CheckConnection();
                    m_proxy.UpdateSecureDatFiles(flags);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                string sTrace = e.Message;
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e));
            }
        }

        /// <summary>
        /// The company is forwarded as given, with no null or empty check here, so how such values
        /// are treated depends on the service.
        /// </summary>
        public void CleanCnDBAIDatabase(string company)
        {
            try
            {
                using (TraceCurrentMethod tcm = Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected) CheckConnection();
                    m_proxy.CleanCnDBAIDatabase(company);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                string sTrace = e.Message;
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e));
            }
        }

        public string GetCSVTableDesc(DBSecureTable tableType)
        {
            try
            {
                using (TraceCurrentMethod tcm = Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected) CheckConnection();
                    // The cast keeps the underlying number, so each DBSecureTable member reaches
                    // the service as the _DBSecureTable member with the same value, and the two
                    // enums must keep their numbers matched.
                    return m_proxy.GetCSVTableDesc((ZalviRo.Driver.WCF.Secure._DBSecureTable)tableType);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                string sTrace = e.Message;
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage()));
            }
        }

        public string GetCSVTableContent(DBSecureTable tableType)
        {
            try
            {
                using (TraceCurrentMethod tcm = Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected) CheckConnection();
                    // Returns the service's string as it is, with the table type crossing by the
                    // same numeric cast as in GetCSVTableDesc.
                    return m_proxy.GetCSVTableContent((ZalviRo.Driver.WCF.Secure._DBSecureTable)tableType);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                string sTrace = e.Message;
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage()));
            }
        }

        public bool LockSecureDB(string user)
        {
            try
            {
                if (!m_bConnected) CheckConnection();
                // The secure database is locked as application "secure" with target "*", the same
                // pair that the unlock, remove, current-user and check methods send, so their
                // calls refer to this lock.
                return m_proxy.LockApp(user, "secure", "*");
            }
            catch (Exception exception)
            {
                m_bConnected = false;
                string strMessage = exception.Message;
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exception.GetMessage(), exception));
            }
        }

        public bool UnlockSecureDB(string user)
        {
            try
            {
                using (TraceCurrentMethod tcm = Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected) CheckConnection();
                    // The service's bool is returned unchanged; whether releasing a lock held by
                    // another user succeeds is decided there.
                    return m_proxy.UnlockApp(user, "secure", "*");
                }
            }
            catch (Exception exception)
            {
                m_bConnected = false;
                string strMessage = exception.Message;
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exception.GetMessage(), exception));
            }
        }

        public bool RemoveLockSecureDB(string user)
        {
            try
            {
                using (TraceCurrentMethod tcm = Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected) CheckConnection();
                    // Sends the same "secure" and "*" pair as LockSecureDB and returns the
                    // service's answer unchanged.
                    return m_proxy.RemoveLockApp(user, "secure", "*");
                }
            }
            catch (Exception exception)
            {
                m_bConnected = false;
                string strMessage = exception.Message;
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exception.GetMessage(), exception));
            }
        }

        public string GetSecureDBCurrentUser()
        {
            try
            {
                if (!m_bConnected) CheckConnection();
                // Takes no user, and asks the service which user holds the "secure"/"*" lock.
                return m_proxy.GetAppCurrentUserLocking("secure", "*");
            }
            catch (Exception exception)
            {
                m_bConnected = false;
                string strMessage = exception.Message;
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exception.GetMessage(), exception));
            }
        }

        public bool IsSecureLockedByUser(string user)
        {
            try
            {
                using (TraceCurrentMethod tcm = Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected) CheckConnection();
                    // Reports whether the given user holds the "secure"/"*" lock, as the service
                    // decides.
                    return m_proxy.IsAppLockedByUser(user, "secure", "*");
                }
            }
            catch (Exception exception)
            {
                m_bConnected = false;
                string strMessage = exception.Message;
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exception.GetMessage(), exception));
            }
        }

        public bool LockWebMenu(string user, string wmuFilepath)
        {
            try
            {
                using (TraceCurrentMethod tcm = Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected) CheckConnection();
                    // Web menu locks use application "buildmnu" with the expanded file path as
                    // target; for example, with TEMP set to C:\Temp, "%TEMP%\m.wmu" becomes
                    // "C:\Temp\m.wmu". Undefined variables stay as written, and a null path throws
                    // ArgumentNullException, which the catch wraps.
                    return m_proxy.LockApp(user, "buildmnu", Environment.ExpandEnvironmentVariables(wmuFilepath));
                }
            }
            catch (Exception exception)
            {
                m_bConnected = false;
                string strMessage = exception.Message;
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exception.GetMessage(), exception));
            }
        }

        public bool UnlockWebMenu(string user, string wmuFilepath)
        {
            try
            {
                using (TraceCurrentMethod tcm = Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected) CheckConnection();
                    // The path is expanded the same way as in LockWebMenu, so a path written with
                    // variables and its expanded form reach the service as the same string.
                    return m_proxy.UnlockApp(user, "buildmnu", Environment.ExpandEnvironmentVariables(wmuFilepath));
                }
            }
            catch (Exception exception)
            {
                m_bConnected = false;
                string strMessage = exception.Message;
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exception.GetMessage(), exception));
            }
        }

        public bool RemoveLockWebMenu(string user, string wmuFilepath)
        {
            try
            {
                using (TraceCurrentMethod tcm = Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected) CheckConnection();
                    // Uses the same application name and path expansion as LockWebMenu, so the
                    // target matches the one that method locked.
                    return m_proxy.RemoveLockApp(user, "buildmnu", Environment.ExpandEnvironmentVariables(wmuFilepath));
                }
            }
            catch (Exception exception)
            {
                m_bConnected = false;
                string strMessage = exception.Message;
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exception.GetMessage(), exception));
            }
        }

        public string GetWebMenuCurrentUser(string wmuFilepath)
        {
            try
            {
                using (TraceCurrentMethod tcm = Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected) CheckConnection();
                    // Needs no user; the expanded path picks which web menu lock the service
                    // reports on.
                    return m_proxy.GetAppCurrentUserLocking("buildmnu", Environment.ExpandEnvironmentVariables(wmuFilepath));
                }
            }
            catch (Exception exception)
            {
                m_bConnected = false;
                string strMessage = exception.Message;
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exception.GetMessage(), exception));
            }
        }

        public bool IsWebMenuLockedByUser(string user, string wmuFilepath)
        {
            try
            {
                using (TraceCurrentMethod tcm = Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected) CheckConnection();
                    // Sends the user, "buildmnu" and the expanded path, so the check refers to the
                    // same lock that LockWebMenu took.
                    return m_proxy.IsAppLockedByUser(user, "buildmnu", Environment.ExpandEnvironmentVariables(wmuFilepath));
                }
            }
            catch (Exception exception)
            {
                m_bConnected = false;
                string strMessage = exception.Message;
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exception.GetMessage(), exception));
            }
        }

        public void RemoveAllLocksForUser(string user)
        {
            try
            {
                using (TraceCurrentMethod tcm = Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected) CheckConnection();
                    // Sends only the user; which applications and targets are cleared is left to
                    // the service.
                    m_proxy.RemoveAllLocksForUser(user);
                }
            }
            catch (Exception exception)
            {
                m_bConnected = false;
                string strMessage = exception.Message;
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exception.GetMessage(), exception));
            }
        }

        public void EnableLogging(Boolean bEnable)
        {
            try
            {
                using (TraceCurrentMethod tcm = Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected) CheckConnection();
                    // The flag goes to the service through the proxy, so the setting applies on
                    // the service side and not in this process.
                    m_proxy.EnableLogging(bEnable);
                }
            }
            catch (Exception exception)
            {
                m_bConnected = false;
                string strMessage = exception.Message;
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exception.GetMessage(), exception));
            }
        }

        public void SendLeoEventApplySecurity()
        {
            try
            {
                using (TraceCurrentMethod tcm = Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected) CheckConnection();
                    // Takes no arguments; reconnecting and error wrapping work as in the other
                    // operations.
                    m_proxy.SendLeoEventApplySecurity();
                }
            }
            catch (Exception exception)
            {
                m_bConnected = false;
                string strMessage = exception.Message;
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exception.GetMessage(), exception));
            }
        }

        public void SendLeoEventRestoreBackup()
        {
            try
            {
                using (TraceCurrentMethod tcm = Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected) CheckConnection();
                    // Takes no arguments; a failure clears m_bConnected, so the next call
                    // reconnects.
                    m_proxy.SendLeoEventRestoreBackup();
                }
            }
            catch (Exception exception)
            {
                m_bConnected = false;
                string strMessage = exception.Message;
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exception.GetMessage(), exception));
            }
        }

        public void SendLeoEventSaveBackup()
        {
            try
            {
                using (TraceCurrentMethod tcm = Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected) CheckConnection();
                    // Takes no arguments and follows the same connect, call and wrap steps as the
                    // other event senders.
                    m_proxy.SendLeoEventSaveBackup();
                }
            }
            catch (Exception exception)
            {
                m_bConnected = false;
                string strMessage = exception.Message;
                throw (new Exception(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name) + ", " + exception.GetMessage(), exception));
            }
        }
        #endregion

        /// <summary>
        /// A second call finds m_proxy null, skips the close, and still clears m_bConnected and
        /// calls base.Dispose.
        /// </summary>
        public override void Dispose()
        {
            using (TraceCurrentMethod tcm = Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodInfo.GetCurrentMethod().Name, MethodInfo.GetCurrentMethod().DeclaringType.Name)))
            {
                // The factory is closed only when a proxy exists, because the connect methods
                // assign m_proxy right after creating the factory.
                if (m_proxy != null)
                {
                    if (m_channelFactory != null)
                    {
                        // CnMsgId=13314: This workaround prevents the exception
                        // "The format of the XML data is not valid."

                        // First try to close the WCF channel cleanly
                        try
                        {
                            // Close shuts down the factory and the channels it created, including
                            // m_proxy, and can throw when the channel has faulted or the service
                            // is unreachable.
                            m_channelFactory.Close();
                        }
                        catch (CommunicationException)
                        {
                            // The channel could not be closed cleanly, so abort it
                            m_channelFactory.Abort();
                        }
                        catch (TimeoutException)
                        {
                            // See comment in the preceeding catch block
                            m_channelFactory.Abort();
                        }

                        // Cleared after Close or Abort, so a later connect builds a fresh factory
                        // and never reuses a closed one.
                        m_channelFactory = null;
                    }
                    m_proxy = null;
                }
                // Cleared even when no proxy existed, so after Dispose the next operation always
                // reconnects.
                m_bConnected = false;
                base.Dispose();
            }
        }
        #endregion

    }
}
