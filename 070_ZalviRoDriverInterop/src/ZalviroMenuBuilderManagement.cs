/*
 * Gives COM clients the driver service's menu builder operations: web menus, icon-path migration
 * settings, and names and formats read from .wfv files and the export component. Every public
 * method follows one pattern. It opens the net.tcp channel lazily through CheckConnection when
 * m_bConnected is false, then forwards its arguments to m_proxy and returns the service's reply as
 * is. On any exception it clears m_bConnected and rethrows with the callee name in front. The call
 * after a failure therefore disposes the old channel and factory and connects again.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Reflection;
using ZalviRo.Core;
using ZalviRo.Core.Exceptions;
using ZalviRo.Driver.WCF.MenuBuilder;
using ZalviRo.Driver.WCF;
using System.ServiceModel;

namespace ZalviRo.Driver.Interop
{
    /// <summary>
    /// COM clients find this class by the fixed GUID below, so it must stay unchanged for their
    /// registrations to keep working.
    /// </summary>
    [ComVisible(true)]
    [Guid("1C7E9030-C9F7-4EA8-89D2-3CEC949C93D0")]
    public class ZalviroMenuBuilderManagement : ZalviRoDriverInteropDisposableBase, IMenuBuilderManagement
    {
        /// <summary>
        /// After a successful connect, this refers to the factory whose channel became m_proxy.
        /// OpenChannel may have replaced the original while retrying.
        /// </summary>
        private ChannelFactory<IMenuBuilderManager> m_channelFactory = null;
        private IMenuBuilderManager m_proxy = null;
        /// <summary>
        /// Cleared by any failed call or by the channel's Faulted event. A false value makes the
        /// next public call rebuild the connection.
        /// </summary>
        protected bool m_bConnected = false;

        /// <summary>
        /// Opens the connection to the menu builder management service.
        /// </summary>
        protected void CheckConnection()
        {
            m_bConnected = false;
            // Disposing first means the previous factory is closed before a new one is assigned to
            // the field.
            if (m_proxy != null)
                Dispose();

            try
            {
                //Instantiate a WCF client
                var binding = new NetTcpBinding() { MaxReceivedMessageSize = int.MaxValue, SendTimeout = Common.ReadNetworkTimeout() };
                // The port comes from the same call the log and OAuth2 classes use. Only the
                // /MenuBuilderManagement path tells this service apart.
                var port = ZalviRo.Driver.WCF.UserManagementService.ReadZalviRoLogPort(true);
                EndpointAddress endpointAddress = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/MenuBuilderManagement", port.Value));
                m_channelFactory = new ChannelFactory<IMenuBuilderManager>(binding, endpointAddress);
                // Passed by reference because each 3-second try that goes unanswered replaces the
                // factory. The field ends up holding the factory whose channel opened.
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception e)
            {
                // Leaves m_proxy null and m_bConnected false before the wrapped exception reaches
                // the caller, so a later call starts over from scratch.
                Dispose();
                throw new Exception("An exception occured when connecting to the AlreTia DAL Service", e);
            }

            // Reached only when no exception was thrown, so a true flag means the proxy opened and
            // the Faulted handler is attached.
            m_bConnected = true;

        }

        /// <summary>
        /// We initialize the migration settings with the old and the new custom icon paths
        /// </summary>
        public void InitMigrationSettings(string _oldCustomIcoPath, string _customIcoPath)
        {
            try
            {

                // With tracing off, the using gets null. Otherwise the TraceCurrentMethod for
                // "ZalviroMenuBuilderManagement.InitMigrationSettings()" spans the connect and the
                // remote call.
                using (Common.TraceCallMode == TraceCallMode.Zero ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    
                    // Both paths are sent to the service as given. No null or empty check is made
                    // on this side.
                    m_proxy.InitMigrationSettings(_oldCustomIcoPath, _customIcoPath);
                }
            }
            catch (Exception e)
            {
                // Any exception, whether from connecting or from the service, forces a reconnect
                // on the next call.
                m_bConnected = false;
                string err = e.Message;
                // E.g. "ZalviroMenuBuilderManagement.InitMigrationSettings(), " followed by the
                // original message.
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        /// <summary>
        /// We load the web menu stored at the given path
        /// </summary>
        public ZalviRoMenu LoadWebMenu(string path)
        {
            try
            {

                using (Common.TraceCallMode == TraceCallMode.Zero ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    
                    // The menu is returned through the channel. A large reply passes because the
                    // binding's MaxReceivedMessageSize is int.MaxValue.
                    return m_proxy.LoadWebMenu(path);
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
        /// We save the new/updated ZalviRoMenu class instance into a file on the file system 
        /// </summary>
        public void SaveWebMenu(ZalviRoMenu zalviroMenu, string filepath)
        {
            try
            {

                using (Common.TraceCallMode == TraceCallMode.Zero ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    
                    // The menu instance and filepath are serialized and sent to the service. A
                    // failure on either side surfaces through the catch below.
                    m_proxy.SaveWebMenu(zalviroMenu, filepath);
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
        /// We get the list of output formats supported by the Export Component
        /// </summary>
        public ZalviRoOutputFormat[] GetExportOutputFormats()
        {
            try
            {

                using (Common.TraceCallMode == TraceCallMode.Zero ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    
                    // The array from the service is handed to the COM caller unchanged.
                    return m_proxy.GetExportOutputFormats();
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
        /// We get the list of all the queries names stored in a .wfv file
        /// </summary>
        public string[] GetQueriesNames(string wfvFilePath)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.Zero ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    // GetQueriesNames, GetReportsNames and GetCubesNames differ only in the remote
                    // method they call. Each one connects first if needed.
                    if (!m_bConnected)
                        CheckConnection();

                    
                    return m_proxy.GetQueriesNames(wfvFilePath);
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
        /// We get the list of all the reports names stored in a .wfv file
        /// </summary>
        public string[] GetReportsNames(string wfvFilePath)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.Zero ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    
                    // The .wfv path is sent as given, and the service's array is returned
                    // unchanged.
                    return m_proxy.GetReportsNames(wfvFilePath);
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
        /// We get the list of all the cubes names stored in a .wfv file
        /// </summary>
        public string[] GetCubesNames(string wfvFilePath)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.Zero ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    
                    // A service error arrives here as an exception and is wrapped by the catch
                    // below, like the other lookups.
                    return m_proxy.GetCubesNames(wfvFilePath);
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
        /// We get a dictionary of all the MIME types known to the service
        /// </summary>
        public Dictionary<string, string[]> GetAllMimeTypes()
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.Zero ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    
                    // Each key in the dictionary maps to an array of strings. The whole dictionary
                    // comes back in one reply over the channel.
                    return m_proxy.GetAllMimeTypes();
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                string err = e.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Closes the channel factory, releases the proxy and marks the object as disposed.
        /// </summary>
        public override void Dispose()
        {
            // CheckConnection also calls this, both before a reconnect and after a failed one. In
            // those cases the trace records a Dispose entry too.
            using (Common.TraceCallMode == TraceCallMode.Zero ? null : new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)))
            {
                if (m_proxy != null)
                {
                    if (m_channelFactory != null)
                    {
                        try
                        {
                            // If Close throws a CommunicationException or TimeoutException, the
                            // factory is aborted instead. Other exceptions leave the fields set
                            // and propagate.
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
                        // Nulling both references lets the next CheckConnection skip its own
                        // Dispose call, because it tests m_proxy.
                        m_channelFactory = null;
                    }
                    m_proxy = null;
                }
                m_bConnected = false;
                // Sets the base class flag, so the finalizer writes no undisposed-object trace for
                // this instance.
                base.Dispose();
            }
        }

        #endregion
    }
}
