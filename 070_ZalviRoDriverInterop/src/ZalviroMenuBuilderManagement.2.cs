/*
 * Lets COM clients load and save web menus and query related data through the
 * MenuBuilderManagement endpoint over a local named pipe. Each operation connects on demand
 * through CheckConnection when m_bConnected is false, then forwards to the service proxy and
 * returns its result directly. A Faulted handler clears the flag so a broken channel is replaced
 * on the next call. Dispose releases the factory and proxy.
 */
using System;
using System.Collections.Generic;
using System.ServiceModel;
using System.Runtime.InteropServices;
using ZalviRo.Driver.WCF;

namespace ZalviRo.Driver.Interop
{
    /// <summary>
    /// COM-visible with a fixed GUID. Its members are grouped into several regions, but all of them
    /// share one channel.
    /// </summary>
    [Guid("1C7E9030-C9F7-4EA8-89D2-3CEC949C93D0"),
    ComVisible(true)]
    public class ZalviroMenuBuilderManagement : IMenuBuilderManagement, IDisposable
    {
        #region Private variable

        private ChannelFactory<WCF.MenuBuilder.IMenuBuilderManager> m_pipeFactory;
        private WCF.MenuBuilder.IMenuBuilderManager m_pipeProxy;
        /// <summary>
        /// Cleared at the start of CheckConnection and by the Faulted handler, and set only after a
        /// channel has been created.
        /// </summary>
        protected bool m_bConnected;

        #endregion

        #region Private methods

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
                // int.MaxValue leaves room for large replies such as whole menus. Sends time out
                // after 20 seconds.
                binding.MaxReceivedMessageSize = 2147483647;
                binding.SendTimeout = new TimeSpan(0, 0, 20);
                EndpointAddress ep = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/MenuBuilderManagement");
                m_pipeFactory = new ChannelFactory<WCF.MenuBuilder.IMenuBuilderManager>(binding, ep);

                // The Faulted subscription on the new proxy clears m_bConnected, so the next call
                // rebuilds the channel rather than reusing a faulted one.
                m_pipeProxy = m_pipeFactory.CreateChannel();
                ((ICommunicationObject)m_pipeProxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception ex)
            {
                this.Dispose();
                // Connect failures are wrapped in a plain Exception after the partly built factory
                // is released.
                throw new Exception("An exception occured when connecting to the Contoso DAL Service", ex);
            }
            m_bConnected = true;
        }

        #endregion

        #region WebServiceMenuManagement Members

        /// <summary>
        /// Passes both icon paths straight to the service.
        /// </summary>
        public void InitMigrationSettings(string _oldCustomIcoPath, string _customIcoPath)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                m_pipeProxy.InitMigrationSettings(_oldCustomIcoPath, _customIcoPath);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// Returns the service's menu object for the given path.
        /// </summary>
        public WCF.MenuBuilder.ZalviRoMenu LoadWebMenu(string path)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                return m_pipeProxy.LoadWebMenu(path);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// Sends the whole menu object together with the target file path in one call.
        /// </summary>
        public void SaveWebMenu(WCF.MenuBuilder.ZalviRoMenu zalviroMenu, string filepath)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                m_pipeProxy.SaveWebMenu(zalviroMenu, filepath);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        #endregion

        #region WfvTreeViewManagement Members

        public WCF.MenuBuilder.ZalviRoOutputFormat[] GetExportOutputFormats()
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                return m_pipeProxy.GetExportOutputFormats();
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// The three name queries each take a WFV file path and return the service's name array
        /// unchanged.
        /// </summary>
        public string[] GetQueriesNames(string wfvFilePath)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                return m_pipeProxy.GetQueriesNames(wfvFilePath);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        public string[] GetReportsNames(string wfvFilePath)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                return m_pipeProxy.GetReportsNames(wfvFilePath);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        public string[] GetCubesNames(string wfvFilePath)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                return m_pipeProxy.GetCubesNames(wfvFilePath);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        #endregion

        #region WebMenuManagement Members

        /// <summary>
        /// Returns the service's mapping of strings to string arrays as received.
        /// </summary>
        public Dictionary<string, string[]> GetAllMimeTypes()
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                return m_pipeProxy.GetAllMimeTypes();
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
        /// Acts only when a proxy exists. It tries a graceful Close and falls back to Abort on a
        /// communication or timeout error, then clears both fields without touching m_bConnected.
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
