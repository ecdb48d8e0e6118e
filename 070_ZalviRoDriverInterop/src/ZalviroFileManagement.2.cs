/*
 * Lets COM clients perform file and directory operations through the FileManagement endpoint of
 * the driver service over a local named pipe. Each public method makes sure a channel exists
 * through CheckConnection, then forwards its arguments unchanged to the matching service operation
 * and returns the result. The channel's Faulted event clears m_bConnected, so the next call after
 * a fault builds a fresh factory and proxy. Dispose releases the channel, and CheckConnection also
 * calls it to discard an old one.
 */
using System;
using System.ServiceModel;
using System.Runtime.InteropServices;
using ZalviRo.Driver.WCF;

namespace ZalviRo.Driver.Interop
{
    /// <summary>
    /// COM-visible entry point with a fixed GUID. No behavior is added to its factory, so its
    /// requests carry no dvuser or cnxid headers.
    /// </summary>
    [Guid("EBA28875-D747-4E37-A92E-3BFF9374301B"),
	ComVisible(true)]
    public class ZalviroFileManagement : IFileManagement, IDisposable
    {
        #region Private variable

        private ChannelFactory<ZalviRo.Driver.WCF.IFileManager> m_pipeFactory;
        private IFileManager m_pipeProxy;
        /// <summary>
        /// True only between a successful CheckConnection and the next channel fault, since the
        /// Faulted handler clears it.
        /// </summary>
        protected bool m_bConnected;

        #endregion

        #region Private methods

        /// <summary>
        /// Drops any existing channel, then builds a new factory and proxy for the FileManagement
        /// address.
        /// </summary>
        protected void CheckConnection()
        {
            m_bConnected = false;
            if (m_pipeProxy != null)
            {
                this.Dispose();
            }

            try
            {
                NetNamedPipeBinding binding = new NetNamedPipeBinding();
                // int.MaxValue lets large replies such as folder listings arrive without a size
                // error. Each send times out after 20 seconds.
                binding.MaxReceivedMessageSize = 2147483647;
                binding.SendTimeout = new TimeSpan(0, 0, 20);
                EndpointAddress ep = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/FileManagement");
                m_pipeFactory = new ChannelFactory<ZalviRo.Driver.WCF.IFileManager>(binding, ep);

                // The proxy also implements ICommunicationObject. The handler attached to its
                // Faulted event clears m_bConnected so the next operation reconnects instead of
                // using a dead channel.
                m_pipeProxy = m_pipeFactory.CreateChannel();
                ((ICommunicationObject)m_pipeProxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception ex)
            {
                this.Dispose();
                // Unlike the secure clients, this client wraps connect failures in a plain
                // Exception.
                throw new Exception("An exception occured when connecting to the Contoso DAL Service", ex);
            }
            m_bConnected = true;
        }

        #endregion

        #region FileManagement Members

        /// <summary>
        /// Returns the service's answer unchanged. Any connection or call failure propagates to the
        /// caller.
        /// </summary>
        public bool FileExists(string path)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                return m_pipeProxy.FileExists(path);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        public bool DirectoryExists(string path)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                return m_pipeProxy.DirectoryExists(path);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// bAddExtension is forwarded unchanged; any effect it has is decided by the service.
        /// </summary>
        public void Move(string srcPath, string dstPath, bool bAddExtension)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                m_pipeProxy.Move(srcPath, dstPath, bAddExtension);
            }
			catch (Exception e)
			{
				string s = e.Message;
				throw e;
			}
        }

        public void DeleteFile(string path)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                m_pipeProxy.DeleteFile(path);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// bRecursive is passed through exactly as given.
        /// </summary>
        public void DeleteDirectory(string path, bool bRecursive)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                m_pipeProxy.DeleteDirectory(path, bRecursive);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        public void CreateDirectory(string path)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                m_pipeProxy.CreateDirectory(path);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// The Save methods differ only in the service operation they call. JSON, text and PNG take
        /// string content, while WFV and generic files take bytes.
        /// </summary>
        public void SaveFileJSON(string filePath, string content)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                m_pipeProxy.SaveFileJSON(filePath, content);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        public void SaveFileWFV(string filePath, byte[] content)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                m_pipeProxy.SaveFileWFV(filePath, content);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        public void SaveFileText(string filePath, string content)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                m_pipeProxy.SaveFileText(filePath, content);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        public void SaveFilePNG(string filePath, string content)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                m_pipeProxy.SaveFilePNG(filePath, content);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        public void SaveFile(string filePath, byte[] content)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                m_pipeProxy.SaveFile(filePath, content);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// The extension is forwarded as given, and the returned ZalviRoFile array comes straight
        /// from the service.
        /// </summary>
        public WCF.ZalviRoFile[] GetFolderContent(string path, string extension)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                return m_pipeProxy.GetFolderContent(path, extension);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// Returns the service's array of names for the given user unchanged.
        /// </summary>
        public string[] GetUserFMTFiles(string user)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                return m_pipeProxy.GetUserFMTFiles(user);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Acts only when a proxy exists. It tries Close first and falls back to Abort on a
        /// communication or timeout error, then clears both fields. m_bConnected is left for
        /// CheckConnection or the Faulted handler to manage.
        /// </summary>
        public void Dispose()
        {
            if (m_pipeProxy != null)
            {
                if (m_pipeFactory != null)
                {
                    try
                    {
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
                m_pipeProxy = null;
            }
        }

        #endregion
    }
}
