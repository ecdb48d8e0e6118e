/*
 * Forwards file and folder operations from COM callers to the file manager service over a local
 * net.tcp channel. Each public method connects through CheckConnection when m_bConnected is false,
 * makes one proxy call and returns its result unchanged. The channel's Faulted event and every
 * failed call clear the flag, so the next call rebuilds the channel; no authentication behavior is
 * added to it. Connect failures are thrown as a plain Exception, which the public method then
 * wraps again with its own name. Dispose closes the factory and clears both fields, and
 * CheckConnection calls it first when a proxy already exists.
 */
using System;
using System.Runtime.InteropServices;
using System.IO;
using System.Xml.Serialization;
using System.Reflection;
using System.ServiceModel;

using ZalviRo.Core.IO;
using ZalviRo.Driver.WCF;
using ZalviRo.Core.Exceptions;

namespace ZalviRo.Driver.Interop
{
	/// <summary>
	/// This GUID is the class identifier COM registers for this type.
	/// </summary>
	[ComVisible(true)]
	[Guid("EBA28875-D747-4E37-A92E-3BFF9374301B")]
    public class ZalviroFileManagement : ZalviRoDriverInteropDisposableBase, IFileManagement
	{
		#region Implementation / Private members

        #region Private members

        /// <summary>
        /// The factory owns the channel behind m_proxy. Dispose closes the factory, which also
        /// closes the channels it created, and then clears both fields.
        /// </summary>
        private ChannelFactory<ZalviRo.Driver.WCF.IFileManager> m_channelFactory  = null;
        /// <summary>
        /// Set by CheckConnection and cleared by Dispose; while it is non-null, Dispose also closes
        /// the factory.
        /// </summary>
        private IFileManager m_proxy = null;
 
        #endregion

        #region virtual protected methods

        /// <summary>
        /// False until CheckConnection finishes. Dispose, a Faulted channel or any failed public
        /// call set it back to false.
        /// </summary>
        protected bool m_bConnected = false;

        /// <summary>
        /// Unlike the companies connector, this adds no authentication behavior and throws a plain
        /// Exception, so callers cannot tell a connect failure by its type.
        /// </summary>
        protected void CheckConnection()
        {
            m_bConnected = false;
            if (m_proxy != null)
                Dispose();
 
            try
            {
                NetTcpBinding binding = new NetTcpBinding();
                // Lifts the WCF default receive limit of 65536 bytes, so large folder listings are
                // not rejected.
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                binding.SendTimeout = Common.ReadNetworkTimeout();
                var logPort = UserManagementService.ReadZalviRoLogPort(true);
                // The port from ReadZalviRoLogPort goes into a loopback address, so the file
                // service must run on this machine.
                EndpointAddress address = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/FileManagement", logPort.Value));
                m_channelFactory = new ChannelFactory<IFileManager>(binding, address);
                // The factory goes by ref, so m_channelFactory holds whatever OpenChannel leaves
                // there. The Faulted handler on the returned proxy clears the flag when the
                // channel drops.
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception ex)
            {
                // Drops a proxy made in this attempt so that the next call starts over;
                // m_bConnected is already false.
                Dispose();
                throw new Exception("An exception occured when connecting to the AlreTia DAL Service", ex);

            }
            // Reached only when the channel opened, so the flag is not set for a connection that
            // failed.
            m_bConnected = true;

        }
        #endregion

		#endregion


        #region Implementation of IFileManagement
 

        
        /// <summary>
        /// Returns the service's answer unchanged. Errors, including a failed connect, come out as
        /// a wrapped Exception rather than as false.
        /// </summary>
        public bool FileExists(string path)
        {
            try
            {
                #region Log in

                // When TraceCallMode is non-zero, Entering and Exiting lines bracket the call,
                // connect included; a using on null does nothing.
                using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {

                    #endregion

                    // Connects only when no successful connection has been made yet, or the
                    // channel has faulted or a call failed. Later calls reuse the same proxy.
                    if (!m_bConnected)
                        CheckConnection();

                    return m_proxy.FileExists(path);

                    #region Log out

                }

                #endregion

            }
            catch (Exception ex)
            {
                // Cleared for every error, including errors the service reports, so the next call
                // opens a new channel.
                m_bConnected = false;
                string sMsg = ex.Message;
                // For a connect failure this gives three levels: this Exception, then the one
                // CheckConnection threw, then the original network error.
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(), ex);
            }
        }
        
        /// <summary>
        /// Same steps as FileExists; the path goes to the service unchanged and no local check is
        /// made.
        /// </summary>
        public bool DirectoryExists(string path)
        {
            try
            {
                #region Log in

                using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {

                    #endregion

                    if (!m_bConnected)
                        CheckConnection();

                    // A false result is the service's answer; failures throw instead of returning
                    // false.
                    return m_proxy.DirectoryExists(path);

                    #region Log out

                }

                #endregion

            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(), ex);
            }
        }
        
        /// <summary>
        /// bAddExtension is passed through; the service decides what it does to dstPath.
        /// </summary>
        public void Move(string srcPath, string dstPath, bool bAddExtension)
        {
            try
            {
                #region Log in

                using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {

                    #endregion

                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.Move(srcPath, dstPath, bAddExtension);

                    #region Log out

                }

                #endregion

            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(), ex);
            }
        }
        
        /// <summary>
        /// The deletion runs in the service; there is no local check that the path exists first.
        /// </summary>
        public void DeleteFile(string path)
        {
            try
            {
                #region Log in

                using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {

                    #endregion

                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.DeleteFile(path);

                    #region Log out

                }

                #endregion

            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(), ex);
            }
        }

        /// <summary>
        /// bRecursive is passed through as given; the service decides its effect.
        /// </summary>
        public void DeleteDirectory(string path, bool bRecursive)
        {
            try
            {
                #region Log in

                using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {

                    #endregion

                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.DeleteDirectory(path, bRecursive);

                    #region Log out

                }

                #endregion

            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(), ex);
            }
        }
        
        /// <summary>
        /// The path goes to the service as given; no local check is made before the call.
        /// </summary>
        public void CreateDirectory(string path)
        {
            try
            {
                #region Log in

                using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {

                    #endregion

                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.CreateDirectory(path);

                    #region Log out

                }

                #endregion

            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(), ex);
            }
        }

        /// <summary>
        /// The JSON text is sent as a string; nothing here parses or validates it.
        /// </summary>
        public void SaveFileJSON(string filePath, string content)
        {
            try
            {
                #region Log in

                using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {

                    #endregion

                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.SaveFileJSON(filePath, content);

                    #region Log out

                }

                #endregion

            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(), ex);
            }
        }

        /// <summary>
        /// The whole byte array goes in a single request message.
        /// </summary>
        public void SaveFileWFV(string filePath, byte[] content)
        {
            try
            {
                #region Log in

                using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {

                    #endregion

                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.SaveFileWFV(filePath, content);

                    #region Log out

                }

                #endregion

            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(), ex);
            }
        }

        /// <summary>
        /// The text content goes to the service unchanged in one call.
        /// </summary>
        public void SaveFileText(string filePath, string content)
        {
            try
            {
                #region Log in

                using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {

                    #endregion

                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.SaveFileText(filePath, content);

                    #region Log out

                }

                #endregion

            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(), ex);
            }
        }

        /// <summary>
        /// The PNG content arrives as a string, not as bytes, and is passed on as is.
        /// </summary>
        public void SaveFilePNG(string filePath, string content)
        {
            try
            {
                #region Log in

                using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {

                    #endregion

                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.SaveFilePNG(filePath, content);

                    #region Log out

                }

                #endregion

            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(), ex);
            }
        }

        /// <summary>
        /// The whole byte array goes in one message; the service decides how it is written.
        /// </summary>
        public void SaveFile(string filePath, byte[] content)
        {
            try
            {
                #region Log in

                using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {

                    #endregion

                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.SaveFile(filePath, content);

                    #region Log out

                }

                #endregion

            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(), ex);
            }
        }

        /// <summary>
        /// Folder path and extension filter go to the service unchanged, and the matching is done
        /// there.
        /// </summary>
        public ZalviRoFile[] GetFolderContent(string path, string extension)
        {
            try
            {
                #region Log in

                using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {

                    #endregion

                    if (!m_bConnected)
                        CheckConnection();

                    // The service's array is returned as is, with no copy into local types like
                    // the one the companies connector makes.
                    return m_proxy.GetFolderContent(path, extension);

                    #region Log out

                }

                #endregion

            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(), ex);
            }
        }

        /// <summary>
        /// Same connect, call and wrap steps as the other file calls; the user string is passed
        /// through.
        /// </summary>
        public string[] GetUserFMTFiles(string user)
        {
            try
            {
                #region Log in

                using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {

                    #endregion

                    if (!m_bConnected)
                        CheckConnection();

                    // Returns the service's string array unchanged.
                    return m_proxy.GetUserFMTFiles(user);

                    #region Log out

                }

                #endregion

            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string sMsg = ex.Message;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + ex.GetMessage(), ex);
            }
        }

        #endregion Implementation of IFileManagement

        #region IZalviRoDriverInteropDisposable implementation

        /// <summary>
        /// Can run more than once: with no proxy it only clears the flag and calls base.Dispose.
        /// CheckConnection also calls it before a reconnect.
        /// </summary>
        public override void Dispose()
        {
            #region Log in

            using (Common.TraceCallMode > 0 ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
            {

                #endregion

                // The factory is closed only when a proxy exists. Close can throw
                // CommunicationException or TimeoutException on a faulted or slow channel, and
                // Abort then releases it without waiting.
                if (m_proxy != null)
                {
                    if (m_channelFactory != null)
                    {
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
                        // Cleared so the next CheckConnection builds a new factory instead of
                        // reusing a closed one.
                        m_channelFactory = null;
                    }
                    m_proxy = null;
                }
                // Cleared even without a proxy, so the next public call reconnects.
                m_bConnected = false;
                base.Dispose();

                #region Log out

            }

            #endregion

        }

        #endregion IZalviRoDriverInteropDisposable implementation

    }
}
