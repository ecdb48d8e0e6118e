/*
 * Exposes to COM a client for the RSS feed service on the local machine, sending each call through
 * a WCF net.tcp channel and turning returned records into ZalviroRSSFeed objects. InitConnection
 * or the public CheckConnection opens the channel ahead of time; otherwise the first service call
 * opens it lazily. The channel factory, proxy, connected flag and stored authentication behavior
 * are shared by all methods. A failed call clears the flag so the next call builds a fresh
 * channel, and Dispose tears down factory and proxy together.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Runtime.InteropServices;
using ZalviRo.Core.Exceptions;

using System.Reflection;
using ZalviRo.Configuration;

using System.ServiceModel;
using ZalviRo.Driver.WCF.Secure;
using ZalviRo.Driver.WCF;
using ZalviRo.Driver.Service;


namespace ZalviRo.Driver.Interop.Secure
{
    /// <summary>
    /// COM clients locate this class by the fixed Guid, so changing it breaks existing
    /// registrations; COM creation also relies on the public parameterless constructor the compiler
    /// supplies, since none is declared.
    /// </summary>
    [ComVisible(true)]
    [Guid("99BF70D9-1DB6-488B-B888-9442EB96CDEB")]
    public class ZalviroRSSFeedsManagement : ZalviRoDriverInteropDisposableBase, IRSSFeedsManagement
    {
        /// <summary>
        /// The factory owns the channel in m_proxy. Both are set together when connecting and
        /// cleared together in Dispose.
        /// </summary>
        private ChannelFactory<ZalviRo.Driver.WCF.Secure.IRSSFeeds> m_channelFactory = null;
        /// <summary>
        /// Null until a connect method assigns it and again after Dispose; each connect method sets
        /// m_bConnected true only after this is assigned, which is why the service methods call it
        /// straight after the connection check.
        /// </summary>
        private ZalviRo.Driver.WCF.Secure.IRSSFeeds m_proxy = null;

        /// <summary>
        /// True only after a connect method runs to its end; the connect methods, Dispose and every
        /// service method's catch block set it false, and false makes the next service call rebuild
        /// the channel.
        /// </summary>
        protected bool m_bConnected = false;
        // the user InitConnection connected as, kept when a faulted channel is made again
        ZalviRo.Driver.Service.ZalviRoAuthentBehavior m_authBehavior;

        /// <summary>
        /// Runs the same steps as the parameterless overload. No ZalviRoAuthentBehavior is
        /// attached to this channel.
        /// </summary>
        public void CheckConnection(string dvUser)
        {
            // Clearing the stored behavior means later automatic reconnects through the
            // parameterless overload also run without one, even if InitConnection was called
            // earlier.
            m_bConnected = false;
            m_authBehavior = null;

            // Dispose closes the old factory and also runs base.Dispose, so a reconnect goes
            // through the full teardown; it is skipped when no proxy exists yet.
            if (m_proxy != null)
                Dispose();

            try
            {
                NetTcpBinding tcpBinding = new NetTcpBinding();
                // Raises the WCF default limit of 65536 bytes so large replies, such as long feed
                // lists, are not rejected on receipt.
                tcpBinding.MaxReceivedMessageSize = Int32.MaxValue;
                tcpBinding.SendTimeout = Common.ReadNetworkTimeout(); 
                // If no port is read, port.Value below throws InvalidOperationException. The catch
                // turns that into a ZalviRoDriverException.
                int? port = ZalviRo.Driver.WCF.UserManagementService.ReadZalviRoLogPort(true);

                var endpoint = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/RSSFeeds", port.Value));

                m_channelFactory = new ChannelFactory<ZalviRo.Driver.WCF.Secure.IRSSFeeds>(tcpBinding, endpoint);
                // OpenChannel takes the factory by reference, so afterwards m_channelFactory holds
                // whatever factory it leaves there, and that is the one Dispose later closes.
                m_proxy = Common.OpenChannel(ref m_channelFactory);
            }
            catch (Exception ex)
            {
                // At this point Dispose resets the flag and runs base.Dispose; the original error
                // is kept as the inner exception of the ZalviRoDriverException.
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Orbitrix DAL Service", ex);
            }

            // Reached only when the whole try block succeeded, so a failed connect never leaves
            // the flag true.
            m_bConnected = true;
        }
        /// <summary>
        /// Every service method calls this overload when m_bConnected is false; calls that
        /// reconnect this way carry the authentication behavior of an earlier InitConnection only.
        /// </summary>
        protected void CheckConnection()
        {
            // m_authBehavior is deliberately left untouched here, because it is read again below
            // after the old channel is disposed.
            m_bConnected = false;

            if (m_proxy != null)
                Dispose();

            try
            {
                NetTcpBinding tcpBinding = new NetTcpBinding();
                tcpBinding.MaxReceivedMessageSize = Int32.MaxValue;
                tcpBinding.SendTimeout = Common.ReadNetworkTimeout();
                int? port = ZalviRo.Driver.WCF.UserManagementService.ReadZalviRoLogPort(true);

                var endpoint = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/RSSFeeds", port.Value));
                
                m_channelFactory = new ChannelFactory<ZalviRo.Driver.WCF.Secure.IRSSFeeds>(tcpBinding, endpoint);
                // The same stored instance is added to each new factory; when it is null, because
                // it was never set or CheckConnection(string) cleared it, the channel opens with
                // no behavior.
                if (m_authBehavior != null) m_channelFactory.Endpoint.Behaviors.Add(m_authBehavior);
                m_proxy = Common.OpenChannel(ref m_channelFactory);
            }
            catch (Exception ex)
            {
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Orbitrix DAL Service", ex);
            }

            m_bConnected = true;
        }
        /// <summary>
        /// Opens the channel with a ZalviRoAuthentBehavior built from dvUser and cnxId and keeps
        /// it, so later lazy reconnects attach the same behavior. Calling this again replaces the
        /// stored behavior with one built from the new pair.
        /// </summary>
        public void InitConnection(string dvUser, string cnxId)
        {
            m_bConnected = false;

            if (m_proxy != null)
                Dispose();

            try
            {
                NetTcpBinding tcpBinding = new NetTcpBinding();
                tcpBinding.MaxReceivedMessageSize = Int32.MaxValue;
                tcpBinding.SendTimeout = Common.ReadNetworkTimeout(); 
                int? port = ZalviRo.Driver.WCF.UserManagementService.ReadZalviRoLogPort(true);
             

                var endpoint = new EndpointAddress(string.Format("net.tcp://127.0.0.1:{0}/ZalviRoDriverService/Secure/RSSFeeds", port.Value));
                
                m_channelFactory = new ChannelFactory<ZalviRo.Driver.WCF.Secure.IRSSFeeds>(tcpBinding, endpoint);
              
                ZalviRoAuthentBehavior authentBehavior = new ZalviRoAuthentBehavior(dvUser, cnxId);

                m_channelFactory.Endpoint.Behaviors.Add(authentBehavior);
                // Stored before the channel opens, so it stays set even if OpenChannel then
                // throws, because Dispose does not clear it; the next lazy reconnect still
                // attaches it.
                m_authBehavior = authentBehavior;
                               
                m_proxy = Common.OpenChannel(ref m_channelFactory);
            }
            catch (Exception ex)
            {
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Orbitrix DAL Service", ex);
            }

            m_bConnected = true;
        }

        /// <summary>
        /// Only the Faulted state counts. A null proxy, or one that is not an ICommunicationObject,
        /// gives false, and a Closed or Aborted channel is not detected here.
        /// </summary>
        private bool IsChannelFaulted()
        {
            ICommunicationObject channel = m_proxy as ICommunicationObject;
            return channel != null && channel.State == CommunicationState.Faulted;
        }

        #region RSS Feed Methods
            
        /// <summary>
        /// Copies the nine fields of each record the service returns for company into a new
        /// ZalviroRSSFeed, keeping the order; Browsed and Hidden are not copied here, unlike in
        /// GetUserRSSFeeds.
        /// </summary>
        public ICnDRSSFeed[] GetRSSFeeds(string company)
        {
            try
            {
                // When TraceCallMode is None the using statement gets null, which C# accepts and
                // then disposes nothing. Otherwise the tracer covers the whole call, including any
                // reconnect, and is disposed on exit even when an exception is thrown.
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {

                    // The channel is created when the flag is false or the channel has faulted.
                    if (!m_bConnected || IsChannelFaulted())
                        CheckConnection();

                    List<ZalviroRSSFeed> rlist = new List<ZalviroRSSFeed>();
                    CnDRSSFeed_wcf[] rsslist = m_proxy.GetRSSFeeds(company);
                    // An empty reply gives an empty array, while a null reply makes foreach throw
                    // NullReferenceException, which the catch wraps. Example: two records from the
                    // service give a two-element array in the service's order.
                    foreach (var rss in rsslist)
                    {
                        rlist.Add(new ZalviroRSSFeed(rss.RSSID, rss.PubDate, rss.Link, rss.Title, rss.Description, rss.ImageURL, rss.Category, rss.Company, rss.Groups));
                    }

                    return rlist.ToArray();
                }
            }
            catch (Exception e)
            {
                // Any failure, whether from the reconnect, the service call or the mapping, clears
                // the flag so the next call rebuilds the channel. The thrown object is a plain
                // Exception whose message is the callee string followed by the inner message, so a
                // ZalviRoDriverException from CheckConnection reaches callers only as the inner
                // exception.
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        public void RestoreDBRSSFeed(int rssFeed, DateTime pubDate, string link, string title, string description, string imageUrl, string category, string company, string groups)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected || IsChannelFaulted())
                        CheckConnection();

                    // Forwards every argument unchanged and returns nothing, so callers learn of a
                    // failure only from the wrapped exception.
                    m_proxy.RestoreDBRSSFeed(rssFeed, pubDate, link, title, description, imageUrl, category, company, groups);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        /// <summary>
        /// Also called by each connect method before reopening and on its failure path, so it runs
        /// both on partly built state and on already cleared state. With no proxy, it only resets
        /// the flag and runs base.Dispose.
        /// </summary>
        public override void Dispose()
        {
            using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
            {
                if (m_proxy != null)
                {
                    if (m_channelFactory != null)
                    {
                        try
                        {
                            // CommunicationException and TimeoutException from Close fall back to
                            // Abort. Any other exception leaves Dispose before the fields are
                            // cleared and before base.Dispose runs.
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
                        m_channelFactory = null;
                    }
                    // Cleared together with the factory, so the next connect starts from nothing
                    // and IsChannelFaulted sees no channel.
                    m_proxy = null;
                }
                m_bConnected = false;
                base.Dispose();
            }
        }

        /// <summary>
        /// Asks the service for the feeds matching company, userID, groups and topN, all passed
        /// unchanged. Each result also carries the Browsed and Hidden values from the service
        /// record.
        /// </summary>
        public ICnDRSSFeed[] GetUserRSSFeeds(string company, string userID, string[] groups, int topN)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected || IsChannelFaulted())
                        CheckConnection();

                    List<ZalviroRSSFeed> rlist = new List<ZalviroRSSFeed>();
                    CnDRSSFeed_wcf[] rsslist = m_proxy.GetUserRSSFeeds(company, userID, groups, topN);
                    foreach (var rss in rsslist)
                    {
                        var r = new ZalviroRSSFeed(rss.RSSID, rss.PubDate, rss.Link, rss.Title, rss.Description, rss.ImageURL, rss.Category, rss.Company, rss.Groups);

                        // Set after construction because the ZalviroRSSFeed constructor used here
                        // takes only the nine common fields.
                        r.Browsed = rss.Browsed;
                        r.Hidden = rss.Hidden;

                        rlist.Add(r);
                    }

                    return rlist.ToArray();
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        public int AddRSSFeed(string company, DateTime pubDate, string title, string description, string link, string imageUrl, string category, string groups)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected || IsChannelFaulted())
                        CheckConnection();

                    // Returns the service's int unchanged; when the call fails, no value is
                    // returned and the wrapped exception is thrown instead.
                    return m_proxy.AddRSSFeed(company, pubDate, title, description, link, imageUrl, category, groups);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        public void DeleteRSSFeed(int rssID)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected || IsChannelFaulted())
                        CheckConnection();

                    // The id is forwarded as given, with no local check of its range or existence.
                    m_proxy.DeleteRSSFeed(rssID);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        public void UpdateRSSFeed(int rssID, DateTime pubdate, string title, string description, string link, string imageurl, string category, string groups)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected || IsChannelFaulted())
                        CheckConnection();

                    m_proxy.UpdateRSSFeed(rssID,pubdate,title,description,link,imageurl,category,groups);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        // -----------------------------------------------------
        // Manage Hidden RSS Feed
        // -----------------------------------------------------

        public void HideRssFeed(int rssID, string user)
        {
            // This method and the hide, restore and browse methods after it share one shape:
            // reconnect when the flag is false or the channel has faulted, forward id and user
            // unchanged, and on failure clear the flag and rethrow wrapped.
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected || IsChannelFaulted())
                        CheckConnection();

                    m_proxy.HideRssFeed(rssID,user);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        public void RestoreRssFeed(int rssID, string user)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected || IsChannelFaulted())
                        CheckConnection();

                    m_proxy.RestoreRssFeed(rssID, user);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        // -----------------------------------------------------
        // Manage Browsed RSS Feeds
        // -----------------------------------------------------
        public void BrowseRssFeed(int rssID, string user)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected || IsChannelFaulted())
                        CheckConnection();

                    m_proxy.BrowseRssFeed(rssID, user);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        public void HideRssNew(int rssID, string user)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected || IsChannelFaulted())
                        CheckConnection();

                    m_proxy.HideRssNew(rssID, user);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        public void RestoreRssNew(int rssID, string user)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected || IsChannelFaulted())
                        CheckConnection();

                    m_proxy.RestoreRssNew(rssID, user);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        public void BrowseRssNew(int rssID, string user)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected || IsChannelFaulted())
                        CheckConnection();

                    m_proxy.BrowseRssNew(rssID, user);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        public void PurgeRssFeeds(DateTime before)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected || IsChannelFaulted())
                        CheckConnection();

                    // The cutoff goes to the service exactly as given, DateTimeKind included; no
                    // local check is made on it.
                    m_proxy.PurgeRssFeeds(before);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        public bool IsRssNewHidden(int rssID, string user)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected || IsChannelFaulted())
                        CheckConnection();

                    // A failure never shows up as false here; the caller gets the wrapped
                    // exception instead.
                    return m_proxy.IsRssNewHidden(rssID, user);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        public bool IsRssNewBrowsed(int rssID, string user)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected || IsChannelFaulted())
                        CheckConnection();

                    // As with IsRssNewHidden, the service's bool is returned directly and errors
                    // surface only as the wrapped exception.
                    return m_proxy.IsRssNewBrowsed(rssID, user);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }

        public void PurgeRssNewStatus(string[] rssIDs)
        {
            try
            {
                using (Common.TraceCallMode != TraceCallMode.None ? new TraceCurrentMethod(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name)) : null)
                {
                    if (!m_bConnected || IsChannelFaulted())
                        CheckConnection();

                    // These ids are strings, unlike the int ids the other methods take, and the
                    // array is forwarded as is, whether it is null or empty.
                    m_proxy.PurgeRssNewStatus(rssIDs);
                }
            }
            catch (Exception e)
            {
                m_bConnected = false;
                throw new Exception(Common.BuildCalleeString(MethodBase.GetCurrentMethod().Name, MethodBase.GetCurrentMethod().DeclaringType.Name) + ", " + e.GetMessage(), e);
            }
        }
        #endregion
    }
}
