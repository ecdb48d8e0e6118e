using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Runtime.InteropServices;

using ZalviRo.Driver.Service;
using ZalviRo.Driver.WCF.Secure;

namespace ZalviRo.Driver.Interop.Secure
{    
    #region ZalviroHomePagesManagement
    //------------------------------
    //------------------------------
    // ZalviroHomePagesManagement
    //------------------------------
    //------------------------------    
    /// <summary>
    /// List and manage Homepages
    /// </summary>

    [ComVisible(true),
     Guid("3D5B2BB4-025A-41BF-9EED-E6305F7B6F59")]
    public class ZalviroHomePagesManagement
        : ZalviRo.Driver.Interop.ZalviRoDriverInteropDisposableBase
        , IHomePagesManagement, IDisposable
    {
        private ChannelFactory<IHomePage> m_channelFactory = null;
        private IHomePage m_proxy = null;

        protected bool m_bConnected = false;
        // the user InitConnection connected as, kept when a faulted channel is made again
        ZalviRo.Driver.Service.ZalviRoAuthentBehavior m_authBehavior;

        /// <summary>
        /// Check that the client is connected to the service
        /// </summary>
        public void CheckConnection(string dvUser)
        {            
            // The flag is cleared first and set again only after the channel exists. A failure
            // part way therefore leaves the object unconnected, and the next call tries again.
            m_bConnected = false;
            m_authBehavior = null;

            // Deinitialise
            if (m_proxy != null)
                Dispose();

            // Initialise connection
            try
            {
                // This overload builds the same channel as the parameterless one and adds no
                // authentication behaviour. dvUser is not read here.
                NetTcpBinding binding = new NetTcpBinding();
                // 0x7fffffff is Int32.MaxValue (2,147,483,647 bytes). This lifts the WCF default
                // limit of 65,536 bytes, so a large home page list is not rejected on receipt.
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                binding.SendTimeout = Common.ReadNetworkTimeout();

                // If no port is configured, port.Value throws InvalidOperationException. The catch
                // below wraps it as a ZalviRoDriverException after tearing down any half-built
                // factory.
                int? port = ZalviRo.Driver.WCF.UserManagementService.ReadZalviRoLogPort(true);
                EndpointAddress address = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/Homepages", port.Value));
                
                // Create Channel factory
                m_channelFactory = new ChannelFactory<IHomePage>(binding, address);           
                
                // Create channel proxy
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception ex)
            {
                // Dispose clears the proxy and factory, and it also runs base.Dispose, before the
                // wrapped exception leaves.
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Brightleaf DAL Service", ex);
            }

            m_bConnected = true;
        }

        protected void CheckConnection()
        {
            m_bConnected = false;

            // Deinitialise
            if (m_proxy != null)
                Dispose();

            // Initialise connection
            try
            {
                NetTcpBinding binding = new NetTcpBinding();
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                binding.SendTimeout = Common.ReadNetworkTimeout();

                int? port = ZalviRo.Driver.WCF.UserManagementService.ReadZalviRoLogPort(true);
                EndpointAddress address = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/Homepages", port.Value));
                
                // Create Channel factory
                m_channelFactory = new ChannelFactory<IHomePage>(binding, address);           
                if (m_authBehavior != null) m_channelFactory.Endpoint.Behaviors.Add(m_authBehavior);
                
                // Create channel proxy
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception ex)
            {
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Brightleaf DAL Service", ex);
            }

            m_bConnected = true;
        }
        
        /// <summary>
        /// Initializes a connection to a Brightleaf DAL service
        /// </summary>
        public void InitConnection(string dvUser, string cnxId)
        {            
            // Any earlier channel is torn down first, so calling InitConnection again replaces it
            // with one carrying the new credentials.
            m_bConnected = false;

            // Deinitialise
            if (m_proxy != null)
                Dispose();

            // Initialise connection
            try
            {
                NetTcpBinding binding = new NetTcpBinding();
                binding.MaxReceivedMessageSize = Int32.MaxValue;
                binding.SendTimeout = Common.ReadNetworkTimeout();

                int? port = ZalviRo.Driver.WCF.UserManagementService.ReadZalviRoLogPort(true);
                EndpointAddress address = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/Homepages", port.Value));
                
                // Create Channel factory
                m_channelFactory = new ChannelFactory<IHomePage>(binding, address);
                ZalviRoAuthentBehavior authent = new ZalviRoAuthentBehavior(dvUser, cnxId);
                // The behaviour has to be added before CreateChannel, because creating the channel
                // opens the factory and WCF rejects endpoint behaviour changes after that. This is
                // the only connect method that attaches ZalviRoAuthentBehavior.
                m_channelFactory.Endpoint.Behaviors.Add(authent);
                m_authBehavior = authent;
                
                // Create channel proxy
                m_proxy = Common.OpenChannel(ref m_channelFactory);
                ((ICommunicationObject)m_proxy).Faulted += delegate { m_bConnected = false; };
            }
            catch (Exception ex)
            {
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Brightleaf DAL Service", ex);
            }

            m_bConnected = true;
        }

        /// <summary>
        /// Returns aLl available homepages
        /// </summary>
        public IZalviRoHomePage[] GetHomePages(string company)
        {
            try
            {
                // A using statement accepts null, so with TraceCallMode.None no tracer is created
                // and nothing is disposed. Otherwise the tracer brackets the whole call, including
                // a lazy connect.
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    // A lazy connect goes through the parameterless CheckConnection, so it never
                    // attaches the authentication behaviour. InitConnection must have succeeded
                    // first if the service needs it.
                    if (!m_bConnected)
                        CheckConnection();

                    // Dynamic List to Array converter
                    List<ZalviroHomePage> homepages = new List<ZalviroHomePage>();

                    // An empty service result gives an empty array, while a null result throws on
                    // the foreach and is reported through the catch below.
                    ZalviRoHomePage_wcf[] retvalue = m_proxy.GetHomePages(company);
                    foreach (ZalviRoHomePage_wcf zalviro in retvalue)
                    {
                        // Each wire record is copied field by field into a COM-visible
                        // ZalviroHomePage, so callers never receive the WCF type.
                        homepages.Add(new ZalviroHomePage(zalviro.Company, 
                                                      zalviro.UserID,
                                                      zalviro.Title,
                                                      zalviro.URL,
                                                      zalviro.Position,
                                                      zalviro.Target,
                                                      zalviro.Display,
                                                      zalviro.Thumbnail));
                    }

                    // Now return result
                    return homepages.ToArray();
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string strStartObsoleteNotSimplified = ex.Message;
                // Every failure, including connection errors, is rethrown as a plain Exception.
                // Its message is prefixed with the method and type name, and the original is kept
                // as InnerException.
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + Core.Exceptions.Extensions.GetMessage(ex, true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Restore takes a fixed position and passes every field to the service as given.
        /// </summary>
        public void RestoreHomePage(string company, string userID, string title, string url, int position, string target, bool display, string thumbnail)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.RestoreHomePage(company, userID, title, url, position, target, display, thumbnail);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string strStartObsoleteNotSimplified = ex.Message;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + Core.Exceptions.Extensions.GetMessage(ex, true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Returns all homepages of a user
        /// </summary>
        public IZalviRoHomePage[] GetUserHomePages(string company, string userID)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // Dynamic List to Array converter
                    List<ZalviroHomePage> homepages = new List<ZalviroHomePage>();

                    ZalviRoHomePage_wcf[] retvalue = m_proxy.GetUserHomePages(company, userID);
                    foreach (ZalviRoHomePage_wcf zalviro in retvalue)
                    {
                        homepages.Add(new ZalviroHomePage(zalviro.Company,
                                                      zalviro.UserID,
                                                      zalviro.Title,
                                                      zalviro.URL,
                                                      zalviro.Position,
                                                      zalviro.Target,
                                                      zalviro.Display,
                                                      zalviro.Thumbnail));
                    }

                    // Now return result
                    return homepages.ToArray();
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string strStartObsoleteNotSimplified = ex.Message;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + Core.Exceptions.Extensions.GetMessage(ex, true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// Position is nullable here, unlike RestoreHomePage, and is passed to the service
        /// unchanged, null included.
        /// </summary>
        public void AddHomePage(string company, string userID, string title, string url, int? position, string target, bool display, string thumbnail)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.AddHomePage(company, userID, title, url, position, target, display, thumbnail);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string strStartObsoleteNotSimplified = ex.Message;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + Core.Exceptions.Extensions.GetMessage(ex, true, 5, true, true, 0), ex);
            }
        }

        /// <summary>
        /// The entry to remove is identified by company, user and title only.
        /// </summary>
        public void RemoveHomePage(string company, string user, string title)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    m_proxy.RemoveHomePage(company, user, title);
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string strStartObsoleteNotSimplified = ex.Message;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + Core.Exceptions.Extensions.GetMessage(ex, true, 5, true, true, 0), ex);
            }
        }

        public void UpdateHomePages(string company, string userID, IZalviRoHomePage[] zalviroHomePages)
        {
            try
            {
                using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
                {
                    if (!m_bConnected)
                        CheckConnection();

                    // Dynamic List to Array converter
                    List<ZalviRoHomePage_wcf> homePages = new List<ZalviRoHomePage_wcf>();
                    // A null zalviroHomePages array throws here and is reported through the
                    // catch. The copies keep the caller's order.
                    foreach (IZalviRoHomePage zalviro in zalviroHomePages)
                    {
                        ZalviRoHomePage_wcf homepage_to_act = new ZalviRoHomePage_wcf();
                        homepage_to_act.Company = zalviro.Company;
                        homepage_to_act.UserID = zalviro.UserID;
                        homepage_to_act.Title = zalviro.Title;
                        homepage_to_act.URL = zalviro.URL;
                        homepage_to_act.Position = zalviro.Position;
                        homepage_to_act.Target = zalviro.Target;
                        homepage_to_act.Display = zalviro.Display;
                        homepage_to_act.Thumbnail = zalviro.Thumbnail;
                        homePages.Add(homepage_to_act);
                    }

                    // The whole list goes to the service in one call.
                    m_proxy.UpdateHomePages(company, userID, homePages.ToArray());
                }
            }
            catch (Exception ex)
            {
                m_bConnected = false;
                string strStartObsoleteNotSimplified = ex.Message;
                throw new Exception(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + Core.Exceptions.Extensions.GetMessage(ex, true, 5, true, true, 0), ex);
            }
        }

        #region IDisposable Members

        /// <summary>
        /// Disposes resources
        /// </summary>
        public override void Dispose()
        {
            using (Common.TraceCallMode == TraceCallMode.None ? null : new TraceCurrentMethod(Common.BuildCalleeString(System.Reflection.MethodBase.GetCurrentMethod().Name, System.Reflection.MethodBase.GetCurrentMethod().DeclaringType.Name)))
            {
                // Close can fail with a CommunicationException or a TimeoutException on a faulted
                // or slow channel. Abort then drops it without waiting. Any other exception type
                // propagates.
                if (m_proxy != null)
                {
                    // Unbind - Default class termination
                    if (m_channelFactory != null)
                    {
                        // Dispose objects
                        try { m_channelFactory.Close(); }
                        catch (CommunicationException) { m_channelFactory.Abort(); }
                        catch (TimeoutException) { m_channelFactory.Abort(); }

                        m_channelFactory = null;
                    }

                    m_proxy = null;
                }

                // The fields are nulled above, so a second Dispose skips the teardown and only
                // runs base.Dispose again.
                m_bConnected = false;
                base.Dispose();
            }
        }

        #endregion        
    }
    #endregion //ZalviroHomePagesManagement


    #region ZalviroRSSFeed
    //------------------------
    //------------------------
    // ZalviroRSSFeed
    //------------------------
    //------------------------
#if OLDER_COPY // a repeat of ZalviroRSSFeed.cs, which is built
    /// <summary>
    /// RSS feed entry
    /// </summary>
    [ComVisible(true),
     Guid("E7F82711-2359-4290-ABB4-7EC893D26C22")]
    public class ZalviroRSSFeed : ICnDRSSFeed
    {
        /// <summary>
        /// The Guid on this class identifies it to registered COM clients. Changing it breaks
        /// existing callers.
        /// </summary>
        private Int32 _RSSID;
        public Int32 RSSID
        {
            get { return _RSSID; }
            set { _RSSID = value; }
        }

        private DateTime _PubDate;
        public DateTime PubDate
        {
            get { return _PubDate; }
            set { _PubDate = value; }
        }

        private String _Link;
        public String Link
        {
            get { return _Link; }
            set { _Link = value; }
        }

        private String _Title;
        public String Title
        {
            get { return _Title; }
            set { _Title = value; }
        }

        private String _Description;
        public String Description
        {
            get { return _Description; }
            set { _Description = value; }
        }

        private String _ImageURL;
        public String ImageURL
        {
            get { return _ImageURL; }
            set { _ImageURL = value; }
        }

        private String _Category;
        public String Category
        {
            get { return _Category; }
            set { _Category = value; }
        }

        private String _Company;
        public String Company
        {
            get { return _Company; }
            set { _Company = value; }
        }

        private String _Groups;
        public String Groups
        {
            get { return _Groups; }
            set { _Groups = value; }
        }


        private bool _Browsed;
        public bool Browsed
        {
            get { return _Browsed; }
            set { _Browsed = value; }
        }

        private bool _Hidden;
        public bool Hidden
        {
            get { return _Hidden; }
            set { _Hidden = value; }
        }

        /// <summary>
        /// Browsed and Hidden always start false, whatever the feed source says. Callers set them
        /// afterwards.
        /// </summary>
        public ZalviroRSSFeed(Int32 rssID, DateTime pubDate, String link, String title, String description, String imageURL, String category, String company, String groups)
        {
            RSSID = rssID;
            PubDate = pubDate;
            Link = link;
            Title = title;
            Description = description;
            ImageURL = imageURL;
            Category = category;
            Company = company;
            Groups = groups;
            Browsed = false;
            Hidden = false;
        }

        /// <summary>
        /// COM clients create the object through this parameterless constructor, which leaves every
        /// property at its default (0, DateTime.MinValue, null, false).
        /// </summary>
        public ZalviroRSSFeed()
        {
        }
    }
#endif
    #endregion //ZalviroRSSFeed
}
