using System;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using ZalviRo.Driver.WCF.Secure;
using System.ServiceModel.Discovery;
using System.ComponentModel;
using System.Net.NetworkInformation;
using ZalviRo.Driver.Service;

namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// Secure management class.
    /// </summary>
    [Guid("DD3A0C84-CFEF-485E-8204-8974832B6765")]
    [ComVisible(true)]
    public class ZalviroSecureManagement : ISecureManagement, IDisposable
    {
        //These objects are used to connect to the service using WCF and Named Pipe
        private ChannelFactory<ISecure> m_pipeFactory = null;
        /// <summary>
        /// Created by CreateChannel and cleared by Dispose; every service call goes through it.
        /// </summary>
        private ISecure m_pipeProxy = null;
        /// <summary>
        /// Set true only after a channel is created. The operations below use it to decide whether
        /// to connect lazily.
        /// </summary>
        protected bool m_bConnected = false;

        /// <summary>
        /// True when the current channel exists and has entered the faulted state.
        /// </summary>
        private bool IsChannelFaulted()
        {
            ICommunicationObject channel = m_pipeProxy as ICommunicationObject;
            return channel != null && channel.State == CommunicationState.Faulted;
        }

        /// <summary>
        /// Check connection to the service.
        /// </summary>
        /// <param name="dvUser">Name of the user who wants to connect to the service</param>
        public void CheckConnection(String dvUser)
        {
            // Cleared first so that a failed reconnect leaves the instance marked as not
            // connected.
            m_bConnected = false;

            // Any existing factory is closed before a new one is built, so at most one factory is
            // held at a time.
            if (m_pipeProxy != null)
            {
                //We are connected so we need to reconect
                Dispose();
            }

            try
            {
                //Connect using Named Pipe WCF
                NetNamedPipeBinding binding = new NetNamedPipeBinding();
                // Int32.MaxValue, the largest value WCF accepts, so large replies such as CSV
                // table content are not rejected for size.
                binding.MaxReceivedMessageSize = 2147483647;
                //We set a send timeout of 20 seconds.
                binding.SendTimeout = new TimeSpan(0, 0, 20);

                // Must match the address the service hosts the secure contract on; the
                // users-groups client uses the ".../Secure/UsersGroups" sub-address.
                EndpointAddress endpointAddress = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure");

                //ClassName to call, Binding to use and Address to connect
                m_pipeFactory = new ChannelFactory<ISecure>(binding, endpointAddress);

                //We "launch" the object Proxy and return it
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                // Releases anything half-built before the error is wrapped, so the next call
                // starts from a clean state.
                Dispose();

                // The original error is kept as the inner exception. CreateChannel does not open
                // the pipe, so an unreachable service usually surfaces on the first operation call
                // rather than here.
                throw new ZalviRoDriverException("An exception occured when connecting to the Fabrikam DAL Service", ex);
            }


            // Reached only when the factory and proxy both exist.
            m_bConnected = true;
        }

        /// <summary>
        /// Check connection to the service.
        /// </summary>
        protected void CheckConnection()
        {
            // Same sequence as the public overload, but takes no user name. The operations use it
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
                // Int32.MaxValue, the largest size WCF allows, so large replies are accepted.
                binding.MaxReceivedMessageSize = 2147483647;
                //We set a send timeout of 20 seconds.
                binding.SendTimeout = new TimeSpan(0, 0, 20);

                // Same address as the other connect methods; all three must stay in step.
                EndpointAddress endpointAddress = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure");

                //ClassName to call, Binding to use and Address to connect
                m_pipeFactory = new ChannelFactory<ISecure>(binding, endpointAddress);

                //We "launch" the object Proxy and return it
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                // Leaves both fields null, so a later call will try to connect again.
                Dispose();

                throw new ZalviRoDriverException("An exception occured when connecting to the Fabrikam DAL Service", ex);
            }


            // Set only after a successful CreateChannel.
            m_bConnected = true;
        }

        /// <summary>
        /// Check connection to the service.
        /// </summary>
        /// <param name="dvUser">User name (User that using DAL)</param>
        /// <param name="cnxId">appender user id Connection</param>
        public void InitConnection(String dvUser, String cnxId)
        {
            // Like CheckConnection, but also attaches the caller's user name and connection id to
            // every message sent on this channel.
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
                // Int32.MaxValue, the WCF upper limit for message size.
                binding.MaxReceivedMessageSize = 2147483647;
                //We set a send timeout of 20 seconds.
                binding.SendTimeout = new TimeSpan(0, 0, 20);

                EndpointAddress endpointAddress = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure");

                //ClassName to call, Binding to use and Address to connect
                m_pipeFactory = new ChannelFactory<ISecure>(binding, endpointAddress);

                //We set the behavior credentials ended
                ZalviRoAuthentBehavior cnxBehavior = new ZalviRoAuthentBehavior(dvUser, cnxId);
                // The behavior must be added before CreateChannel. Once the factory opens, its
                // endpoint description can no longer change.
                m_pipeFactory.Endpoint.Behaviors.Add(cnxBehavior);

                //We "launch" the object Proxy and return it
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                // Drops the partly configured factory, including the added behavior.
                Dispose();

                throw new ZalviRoDriverException("An exception occured when connecting to the Fabrikam DAL Service", ex);
            }


            // After this point, calls carry the credentials supplied to this method.
            m_bConnected = true;
        }

        /// <summary>
        /// Apply security to the DAT files using the secure database.
        /// </summary>
        public void ApplySecurity()
        {
            try
            {
                // Connects on demand without credentials when no connect method has succeeded yet
                // or the channel has faulted. The same guard precedes every operation below.
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // Runs in the service process. The 20-second send timeout set on the binding
                // bounds how long this call waits.
                m_pipeProxy.ApplySecurity();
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
        /// Update the DAT files including in the secure database.
        /// </summary>
        /// <param name="flags">WCF enum that contains flags for the update operation</param>
        public void UpdateSecureDatFiles(UpdateFlags flags)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // The flags are passed through unchanged to the service.
                m_pipeProxy.UpdateSecureDatFiles(flags);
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
        /// Clean the ZalviRo RENRINO database related to the specified company
        /// </summary>
        /// <param name="company">Company of the database tables to clean</param>
        public void CleanCnDBAIDatabase(String company)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // The company string is passed to the service as given, with no check for null or
                // empty.
                m_pipeProxy.CleanCnDBAIDatabase(company);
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
        /// Getting the description of the CSV data of the specified table from the secure database.
        /// </summary>
        /// <param name="tableType">WCF enum that indicates type of the table.</param>
        /// <returns>Description of the CSV data of the specified table from the secure database.</returns>
        public String GetCSVTableDesc(DBSecureTable tableType)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // Can be large; the receive size limit set on the binding exists for replies like
                // this one.
                return m_pipeProxy.GetCSVTableDesc(tableType);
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
        /// Getting the content of the CSV data of the specified table from the secure database.
        /// </summary>
        /// <param name="tableType">WCF enum that indicates type of the table.</param>
        /// <returns>Content of the CSV data of the specified table from the secure database.</returns>
        public String GetCSVTableContent(DBSecureTable tableType)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                return m_pipeProxy.GetCSVTableContent(tableType);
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
        /// Lock secure database for specified user.
        /// </summary>
        /// <param name="user">User for whom we want to lock the application.</param>
        /// <returns>'true' if locking is successfull, 'false' otherwise.</returns>
        public bool LockSecureDB(String user)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // The pair "secure" and "*" names the secure-database lock. Unlock, remove, and
                // the queries must use the same pair to address the same lock.
                return m_pipeProxy.LockApp(user, "secure", "*");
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
        /// Unlock secure database for specified user.
        /// </summary>
        /// <param name="user">User for whom we want to unlock the application.</param>
        /// <returns>'true' if unlocking is successfull, 'false' otherwise.</returns>
        public bool UnlockSecureDB(String user)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // Must use the same application name and target as LockSecureDB.
                return m_pipeProxy.UnlockApp(user, "secure", "*");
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
        /// Remove lock on the secure database.
        /// </summary>
        /// <param name="user">User for whom we want to remove the lock.</param>
        /// <returns>'true' if method success, 'false' otherwise.</returns>
        public bool RemoveLockSecureDB(String user)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // Uses the same "secure"/"*" key as LockSecureDB.
                return m_pipeProxy.RemoveLockApp(user, "secure", "*");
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
        /// Get current user locking the secure database.
        /// </summary>
        /// <returns>Name of the locking User.</returns>
        public String GetSecureDBCurrentUser()
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // Queries the lock held under the "secure"/"*" key.
                return m_pipeProxy.GetAppCurrentUserLocking("secure", "*");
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
        /// Check if the secure database is locked.
        /// </summary>
        /// <param name="user">User.</param>
        /// <returns>'true' if the secure database is locked, 'false' otherwise.</returns>
        public Boolean IsSecureLockedByUser(String user)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // Same "secure"/"*" key as the other secure-database lock methods.
                return m_pipeProxy.IsAppLockedByUser(user, "secure", "*");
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
        /// Lock WEB menu for specified user.
        /// </summary>
        /// <param name="user">User for whom we want to lock the application.</param>
        /// <param name="wmuFilepath">wmu file path</param>
        /// <returns>'true' if locking is successfull, 'false' otherwise.</returns>
        public bool LockWebMenu(String user, String wmuFilepath)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // The path is expanded before sending, so "%VAR%\x.wmu" and its expanded form map
                // to the same "buildmnu" lock.
                return m_pipeProxy.LockApp(user, "buildmnu", Environment.ExpandEnvironmentVariables(wmuFilepath));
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
        /// Unlock WEB menu for specified user.
        /// </summary>
        /// <param name="user">User for whom we want to unlock the application.</param>
        /// <param name="wmuFilepath">wmu file path</param>
        /// <returns>'true' if unlocking is successfull, 'false' otherwise.</returns>
        public bool UnlockWebMenu(String user, String wmuFilepath)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // Expanded the same way as in LockWebMenu so the lock keys match.
                return m_pipeProxy.UnlockApp(user, "buildmnu", Environment.ExpandEnvironmentVariables(wmuFilepath));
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
        /// Remove lock on the WEB menu.
        /// </summary>
        /// <param name="user">User for whom we want to remove the lock.</param>
        /// <param name="wmuFilepath">wmu file path</param>
        /// <returns>'true' if method success, 'false' otherwise.</returns>
        public bool RemoveLockWebMenu(String user, String wmuFilepath)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // Expanded the same way as in LockWebMenu so the lock keys match.
                return m_pipeProxy.RemoveLockApp(user, "buildmnu", Environment.ExpandEnvironmentVariables(wmuFilepath));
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
        /// Get current user locking the WEB menu.
        /// </summary>
        /// <param name="wmuFilepath">wmu file path</param>
        /// <returns>Name of the locking User.</returns>
        public String GetWebMenuCurrentUser(String wmuFilepath)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // Expanded the same way as in LockWebMenu so the lock keys match.
                return m_pipeProxy.GetAppCurrentUserLocking("buildmnu", Environment.ExpandEnvironmentVariables(wmuFilepath));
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
        /// Check if the WEB menu is locked.
        /// </summary>
        /// <param name="user">User.</param>
        /// <param name="wmuFilepath">wmu file path</param>
        /// <returns>'true' if the WEB menu is locked, 'false' otherwise.</returns>
        public Boolean IsWebMenuLockedByUser(String user, String wmuFilepath)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // Expanded the same way as in LockWebMenu so the lock keys match.
                return m_pipeProxy.IsAppLockedByUser(user, "buildmnu", Environment.ExpandEnvironmentVariables(wmuFilepath));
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
        /// Remove ALL locks for a specified user.
        /// </summary>
        /// <param name="user">User for whom we want to remove all locks.</param>
        public void RemoveAllLocksForUser(String user)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // Clears the user's locks under every application name, both "secure" and
                // "buildmnu".
                m_pipeProxy.RemoveAllLocksForUser(user);
            }
            catch (Exception ex)
            {
                //We bufferize the exception message
                String strExceptionMessage = ex.Message;

                //We launch a new exception to the caller
                throw ex;
            }

            return;
        }

        /// <summary>
        /// Enable or not the logging of the secure database operations (enabled by default).
        /// </summary>
        /// <param name="bEnable">'true' to enable logging, 'false' otherwise.</param>
        public void EnableLogging(Boolean bEnable)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // Changes logging on the service side for the secure-database operations.
                m_pipeProxy.EnableLogging(bEnable);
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
        /// Send LEO event "Apply Security".
        /// </summary>
        public void SendLeoEventApplySecurity()
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // Only triggers the event; the security itself is applied by ApplySecurity.
                m_pipeProxy.SendLeoEventApplySecurity();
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
        /// Send LEO event "Restore Backup".
        /// </summary>
        public void SendLeoEventRestoreBackup()
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                m_pipeProxy.SendLeoEventRestoreBackup();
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
        /// Send LEO event "Save Backup".
        /// </summary>
        public void SendLeoEventSaveBackup()
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                m_pipeProxy.SendLeoEventSaveBackup();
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
                        // A factory that cannot close cleanly is aborted so its pipe resources are
                        // still released. Exceptions of other types propagate to the caller.
                        m_pipeFactory.Abort(); }
                    catch (System.TimeoutException) {
                        m_pipeFactory.Abort(); }
                    // Both fields are nulled so the connect methods build a fresh factory next
                    // time.
                    m_pipeFactory = null;
                }

                m_pipeProxy = null;
            }
        }

    }
}
