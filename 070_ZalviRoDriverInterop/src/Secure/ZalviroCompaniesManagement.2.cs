/*
 * Gives COM clients access to company records of the secure driver service over a local named-pipe
 * WCF channel. ZalviroCompaniesManagement holds one channel factory and its proxy, which
 * InitConnection or either CheckConnection overload builds. Every operation first rebuilds them
 * through the parameterless CheckConnection whenever m_bConnected is false, then forwards its
 * arguments to the proxy. GetCompanies copies each returned wire object into a COM-visible
 * ZalviRoCompany. Dispose releases the channel, and each connect method calls it first to discard
 * an existing one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Runtime.InteropServices;
using ZalviRo.Driver.WCF;

namespace ZalviRo.Driver.Interop.Secure
{
	/// <summary>
	/// COM-visible holder for one company's name and active flag. It has no parameterless
	/// constructor, so it is built in managed code from the wire objects in GetCompanies.
	/// </summary>
	[Guid( "4C2E64E6-26E2-4A1F-97EB-B399EAB8A8D9" ), ComVisible( true )]
	public class ZalviRoCompany : IZalviRoCompany
	{
		private string _CompanyName;
		private bool _IsActive;

		public string CompanyName
		{
			get { return _CompanyName; }
			set { _CompanyName = value; }
		}

		public bool IsActive
		{
			get { return _IsActive; }
			set { _IsActive = value; }
		}

		public ZalviRoCompany( string companyName, bool isActive )
		{
			CompanyName = companyName;
			IsActive = isActive;
		}
	}

	/// <summary>
	/// COM-visible client for the secure Companies endpoint. m_bConnected is the only thing checked
	/// before each call. The proxy fields are null until a connect method succeeds and again after
	/// Dispose.
	/// </summary>
	[Guid( "90FF5013-6E48-4F3D-B29D-878660DB47DC" ), ComVisible( true )]
    public class ZalviroCompaniesManagement : Secure.ICompaniesManagement, IDisposable
    {
        #region Private variable

        /// <summary>
        /// The factory and proxy are created together and cleared together by Dispose. The proxy is
        /// a channel of this factory, so closing the factory also closes the proxy.
        /// </summary>
        private ChannelFactory<WCF.Secure.ICompanies> m_pipeFactory;
        private WCF.Secure.ICompanies m_pipeProxy;
        /// <summary>
        /// Set false at the start of each connect method and true only after the proxy exists, so a
        /// failed connect leaves it false and the next operation tries again.
        /// </summary>
        protected bool m_bConnected;

        #endregion

        #region Private methods

        /// <summary>
        /// Public overload that builds the same Companies channel as the protected one below, with
        /// no authentication behavior attached.
        /// </summary>
        public void CheckConnection(string dvUser)
        {
            m_bConnected = false;
            // Any existing channel is released first, so a reconnect never leaves the old factory
            // open.
            if (m_pipeProxy != null)
            {
                this.Dispose();
            }

            try
            {
                NetNamedPipeBinding binding = new NetNamedPipeBinding();
                // int.MaxValue lifts the default receive limit so large company lists are not
                // rejected for size. Sends time out after 20 seconds.
                binding.MaxReceivedMessageSize = 2147483647;
                binding.SendTimeout = new TimeSpan(0, 0, 20);
                EndpointAddress ep = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/Companies");
                m_pipeFactory = new ChannelFactory<WCF.Secure.ICompanies>(binding, ep);
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                this.Dispose();
                // A failed connect releases the partly built factory and wraps the error in
                // ZalviRoDriverException. m_bConnected stays false.
                throw new ZalviRoDriverException("An exception occured when connecting to the Contoso DAL Service", ex);
            }
            m_bConnected = true;
        }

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
                binding.MaxReceivedMessageSize = 2147483647;
                binding.SendTimeout = new TimeSpan(0, 0, 20);
                EndpointAddress ep = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/Companies");
                m_pipeFactory = new ChannelFactory<WCF.Secure.ICompanies>(binding, ep);
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                this.Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Contoso DAL Service", ex);
            }
            m_bConnected = true;
        }

        /// <summary>
        /// Connects with ZalviRoAuthentBehavior attached, so each request carries the dvuser and
        /// cnxid headers when they are non-null. A later reconnect through CheckConnection builds a
        /// channel without this behavior.
        /// </summary>
        public void InitConnection( string dvUser, string cnxId )
        {
            m_bConnected = false;
            if( m_pipeProxy != null )
            {
                this.Dispose();
            }

            try
            {
                NetNamedPipeBinding binding = new NetNamedPipeBinding();
                binding.MaxReceivedMessageSize = 2147483647;
                binding.SendTimeout = new TimeSpan( 0, 0, 20 );
                EndpointAddress ep = new EndpointAddress( "net.pipe://localhost/ZalviRoDriverService/Secure/Companies" );
                m_pipeFactory = new ChannelFactory<WCF.Secure.ICompanies>( binding, ep );


                // The behavior is added before CreateChannel because the factory applies endpoint
                // behaviors when it opens, and CreateChannel triggers that opening.
                ZalviRo.Driver.Service.ZalviRoAuthentBehavior behavior = new ZalviRo.Driver.Service.ZalviRoAuthentBehavior( dvUser, cnxId );
                m_pipeFactory.Endpoint.Behaviors.Add( behavior );

                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch( Exception ex )
            {
                this.Dispose();

                throw new ZalviRoDriverException( "An exception occured when connecting to the Contoso DAL Service", ex );
            }
            m_bConnected = true;
        }

        #endregion

        #region ICompaniesManagement Members

        /// <summary>
        /// Reconnects if needed, then maps each service record to a new ZalviRoCompany and returns
        /// them as an array. An empty service result gives an empty array.
        /// </summary>
        public IZalviRoCompany[] GetCompanies()
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }
                List<ZalviRoCompany> companies = new List<ZalviRoCompany>();
                WCF.Secure.ZalviRoCompany_wcf[] zalviroCompanies = m_pipeProxy.GetCompanies();
                foreach (WCF.Secure.ZalviRoCompany_wcf zalviroCompany in zalviroCompanies)
                {
                    companies.Add(new ZalviRoCompany(zalviroCompany.CompanyName, zalviroCompany.IsActive));
                }
                return companies.ToArray();
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        public void AddNewCompany(string companyName, bool bActive)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                m_pipeProxy.AddNewCompany(companyName, bActive);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// Returns the service's own answer for the removal, with no check added here.
        /// </summary>
        public bool RemoveCompany(string companyName)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                return m_pipeProxy.RemoveCompany(companyName);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        public void RenameCompany(string oldCompanyName, string newCompanyName)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                m_pipeProxy.RenameCompany(oldCompanyName, newCompanyName);
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        public void SetCompanyIsActive(string company, bool bActive)
        {
            try
            {
                if (!m_bConnected)
                {
                    CheckConnection();
                }

                m_pipeProxy.SetCompanyIsActive(company, bActive);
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
        /// communication or timeout error, then clears both fields. It does not change
        /// m_bConnected; the connect methods reset that flag themselves.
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
                    catch (CommunicationException )
                    {
                        m_pipeFactory.Abort();
                    }
                    catch (TimeoutException )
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
