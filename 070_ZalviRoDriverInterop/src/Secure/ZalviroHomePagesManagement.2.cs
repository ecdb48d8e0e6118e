/*
 * Gives COM clients access to per-company and per-user home page entries of the secure driver
 * service over a local named pipe. ZalviroHomePagesManagement follows the same connection pattern
 * as the companies client: a connect method builds the factory and proxy, and each operation
 * reconnects through CheckConnection while m_bConnected is false before forwarding to the proxy.
 * Reads copy each wire record into a COM-visible ZalviroHomePage, and UpdateHomePages copies
 * COM-side entries into wire records before sending. Only GetHomePages drops a faulted channel, so
 * the next call reconnects.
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
	/// COM-visible holder for one home page entry. It has a parameterless constructor for callers
	/// that fill properties one by one, and a full constructor used when mapping service results.
	/// </summary>
	[Guid( "CFA773D3-EF89-49B8-9A7A-13924EA76856" ), ComVisible( true )]
	public class ZalviroHomePage : IZalviRoHomePage
	{
		private string _Company;

		public string Company
		{
			get { return _Company; }
			set { _Company = value; }
		}

		private string _UserID;

		public string UserID
		{
			get { return _UserID; }
			set { _UserID = value; }
		}

		private string _Title;

		public string Title
		{
			get { return _Title; }
			set { _Title = value; }
		}

		private string _URL;

		public string URL
		{
			get { return _URL; }
			set { _URL = value; }
		}

		/// <summary>
		/// Position is a plain int here, while AddHomePage accepts a nullable position.
		/// </summary>
		private int _Position;

		public int Position
		{
			get { return _Position; }
			set { _Position = value; }
		}

		private string _Target;

		public string Target
		{
			get { return _Target; }
			set { _Target = value; }
		}

		private bool _Display;

		public bool Display
		{
			get { return _Display; }
			set { _Display = value; }
		}

		private string _Thumbnail;

		public string Thumbnail
		{
			get { return _Thumbnail; }
			set { _Thumbnail = value; }
		}

		/// <summary>
		/// Arguments are stored exactly as given; nothing is checked or trimmed.
		/// </summary>
		public ZalviroHomePage( string company, string userID, string title, string url, int position, string target, bool display, string thumbnail )
		{
			Company = company;
			UserID = userID;
			Title = title;
			URL = url;
			Position = position;
			Target = target;
			Display = display;
			Thumbnail = thumbnail;
		}

		public ZalviroHomePage() { }
	}

	/// <summary>
	/// Client for the secure Homepages endpoint. It follows the same connection state rules as the
	/// companies client, plus a faulted-channel check in GetHomePages.
	/// </summary>
	[Guid( "3D5B2BB4-025A-41BF-9EED-E6305F7B6F59" ), ComVisible( true )]
    public class ZalviroHomePagesManagement : Secure.IHomePagesManagement, IDisposable
    {
        #region Private variable

        private ChannelFactory<WCF.Secure.IHomePage> m_pipeFactory;
        private WCF.Secure.IHomePage m_pipeProxy;
        /// <summary>
        /// False until a connect method completes. GetHomePages also clears it when its call leaves
        /// the channel faulted.
        /// </summary>
        protected bool m_bConnected;

        #endregion

        #region Private methods

        /// <summary>
        /// Public overload that builds the same Homepages channel as the protected one, with no
        /// authentication behavior attached.
        /// </summary>
        public void CheckConnection(string dvUser)
        {
            m_bConnected = false;
            if (m_pipeProxy != null)
            {
                this.Dispose();
            }

            try
            {
                NetNamedPipeBinding binding = new NetNamedPipeBinding();
                // int.MaxValue lifts the default receive limit so large lists of entries are
                // accepted. Sends time out after 20 seconds.
                binding.MaxReceivedMessageSize = 2147483647;
                binding.SendTimeout = new TimeSpan(0, 0, 20);
                EndpointAddress ep = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/Homepages");
                m_pipeFactory = new ChannelFactory<WCF.Secure.IHomePage>(binding, ep);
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
        /// Called by every operation while m_bConnected is false. It never attaches
        /// ZalviRoAuthentBehavior, so headers set by InitConnection are lost after such a
        /// reconnect.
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
                binding.MaxReceivedMessageSize = 2147483647;
                binding.SendTimeout = new TimeSpan(0, 0, 20);
                EndpointAddress ep = new EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/Homepages");
                m_pipeFactory = new ChannelFactory<WCF.Secure.IHomePage>(binding, ep);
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
        /// Does the same steps as CheckConnection and also attaches the authentication behavior.
        /// The behavior is added before CreateChannel so the client runtime built on open includes
        /// its header inspector.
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
                EndpointAddress ep = new EndpointAddress( "net.pipe://localhost/ZalviRoDriverService/Secure/Homepages" );
                m_pipeFactory = new ChannelFactory<WCF.Secure.IHomePage>( binding, ep );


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

        #region IHomePagesManagement Members

        /// <summary>
        /// Fetches the entries for one company and maps each wire record, field by field, into a
        /// new ZalviroHomePage.
        /// </summary>
        public IZalviRoHomePage[] GetHomePages( string company )
        {
            try
            {
                if( !m_bConnected )
                {
                    CheckConnection();
                }
                List<ZalviroHomePage> homepages = new List<ZalviroHomePage>();
                WCF.Secure.ZalviRoHomePage_wcf[] zalviroHomepages = m_pipeProxy.GetHomePages( company );
                foreach( WCF.Secure.ZalviRoHomePage_wcf zalviroHomepage in zalviroHomepages )
                {
                    homepages.Add( new ZalviroHomePage( zalviroHomepage.Company, zalviroHomepage.UserID, zalviroHomepage.Title, zalviroHomepage.URL, zalviroHomepage.Position, zalviroHomepage.Target, zalviroHomepage.Display, zalviroHomepage.Thumbnail ) );
                }
                return homepages.ToArray();
            }
            catch( Exception e )
            {
                string s = e.Message;
                // A faulted WCF channel cannot be reused. If the call left it Faulted, the flag is
                // cleared and the channel is released so the next call builds a fresh one. Other
                // errors keep the current channel, and the exception is rethrown in both cases.
                if( m_pipeProxy != null && ( (ICommunicationObject)m_pipeProxy ).State == CommunicationState.Faulted )
                {
                    m_bConnected = false;
                    this.Dispose();
                }
                throw e;
            }
        }

        /// <summary>
        /// Sends a single entry with a fixed int position straight to the service.
        /// </summary>
        public void RestoreHomePage( string company, string userID, string title, string url, int position, string target, bool display, string thumbnail )
        {
            try
            {
                if( !m_bConnected )
                {
                    CheckConnection();
                }
                
                m_pipeProxy.RestoreHomePage( company, userID, title, url, position, target, display, thumbnail );
            }
            catch( Exception e )
            {
                string s = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// Works like GetHomePages but also filters by user. It has no faulted-channel reset, so a
        /// fault here leaves m_bConnected as it was.
        /// </summary>
        public IZalviRoHomePage[] GetUserHomePages( string company, string userID )
        {
            try
            {
                if( !m_bConnected )
                {
                    CheckConnection();
                }
                List<ZalviroHomePage> homepages = new List<ZalviroHomePage>();
                WCF.Secure.ZalviRoHomePage_wcf[] zalviroHomepages = m_pipeProxy.GetUserHomePages( company, userID );
                foreach( WCF.Secure.ZalviRoHomePage_wcf zalviroHomepage in zalviroHomepages )
                {
                    homepages.Add( new ZalviroHomePage( zalviroHomepage.Company, zalviroHomepage.UserID, zalviroHomepage.Title, zalviroHomepage.URL, zalviroHomepage.Position, zalviroHomepage.Target, zalviroHomepage.Display, zalviroHomepage.Thumbnail ) );
                }
                return homepages.ToArray();
            }
            catch( Exception e )
            {
                string s = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// The position is nullable and passed through unchanged, so a null value reaches the
        /// service as null.
        /// </summary>
        public void AddHomePage( string company, string userID, string title, string url, int? position, string target, bool display, string thumbnail )
        {
            try
            {
                if( !m_bConnected )
                {
                    CheckConnection();
                }
                
                m_pipeProxy.AddHomePage( company, userID, title, url, position, target, display, thumbnail );
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// The entry is identified by company, user and title, all passed straight to the service.
        /// </summary>
        public void RemoveHomePage( string company, string user, string title )
        {
            try
            {
                if( !m_bConnected )
                {
                    CheckConnection();
                }
                
                m_pipeProxy.RemoveHomePage( company, user, title );
            }
            catch (Exception e)
            {
                string s = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// Converts every COM-side entry into a new wire object and sends the whole list in one
        /// call. An empty array sends an empty list. A null array fails in the loop before anything
        /// is sent.
        /// </summary>
        public void UpdateHomePages( string company, string userID, IZalviRoHomePage[] zalviroHomePages )
        {
            try
            {
                if( !m_bConnected )
                {
                    CheckConnection();
                }
                List<WCF.Secure.ZalviRoHomePage_wcf> homePages = new List<WCF.Secure.ZalviRoHomePage_wcf>();
                // Entries are copied field by field because the service contract takes its own
                // wire type, not IZalviRoHomePage.
                foreach( IZalviRoHomePage homePage in zalviroHomePages )
                {
                    WCF.Secure.ZalviRoHomePage_wcf wcfHomePage = new global::ZalviRo.Driver.WCF.Secure.ZalviRoHomePage_wcf();
                    wcfHomePage.Company = homePage.Company;
                    wcfHomePage.UserID = homePage.UserID;
                    wcfHomePage.Title = homePage.Title;
                    wcfHomePage.URL = homePage.URL;
                    wcfHomePage.Position = homePage.Position;
                    wcfHomePage.Target = homePage.Target;
                    wcfHomePage.Display = homePage.Display;
                    wcfHomePage.Thumbnail = homePage.Thumbnail;
                    homePages.Add( wcfHomePage );
                }
                m_pipeProxy.UpdateHomePages( company, userID, homePages.ToArray() );
            }
            catch( Exception e )
            {
                string s = e.Message;
                throw e;
            }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Uses the same teardown as the companies client: a graceful Close, Abort on a
        /// communication or timeout error, then both fields cleared. It leaves m_bConnected to the
        /// caller, which is why GetHomePages clears the flag before calling here.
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
