/*
 * Exposes the driver service's RSS feed operations to COM callers by forwarding each call over a
 * WCF named-pipe channel. Three entry points build that channel: CheckConnection(string), the
 * protected CheckConnection(), and InitConnection, which alone attaches a ZalviRoAuthentBehavior
 * carrying the user and connection id. Before forwarding, every service method checks m_bConnected
 * and the channel state, and rebuilds the channel through the parameterless CheckConnection when
 * either is bad. Dispose closes the factory and clears the shared connection state that all these
 * methods read, so the object can be used again after it.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.InteropServices;

using ZalviRo.Driver.Interop.Secure;
using ZalviRo.Driver.Service;
using ZalviRo.Driver.WCF.Secure;

namespace ZalviRo.Driver.Interop.Secure
{
    [ComVisible(true)]
    [Guid("99BF70D9-1DB6-488B-B888-9442EB96CDEB")]
    public class ZalviroRSSFeedsManagement : IRSSFeedsManagement, IDisposable
    {
        /// <summary>
        /// The factory owns the channel, so closing it in Dispose is what releases the pipe.
        /// </summary>
        private System.ServiceModel.ChannelFactory<IRSSFeeds> m_pipeFactory;
        private IRSSFeeds m_pipeProxy = null;
        /// <summary>
        /// This is true only after a channel has been created. Every connection method clears it
        /// first, so a failed attempt leaves it false and the next service call tries again.
        /// </summary>
        protected bool m_bConnected = false;

        public void CheckConnection(string dvUser)
        {
            m_bConnected = false;
            // Any previous channel is torn down before a new one is built, so repeated calls do
            // not pile up open factories.
            if (m_pipeProxy != null)
                Dispose();

            try
            {
                System.ServiceModel.NetNamedPipeBinding netpipeBind = new System.ServiceModel.NetNamedPipeBinding();
                // Raising the receive limit to Int32.MaxValue keeps large feed arrays from being
                // rejected by the binding's much smaller default limit.
                netpipeBind.MaxReceivedMessageSize = System.Int32.MaxValue;
                // A send that takes longer than 20 seconds fails with a timeout.
                netpipeBind.SendTimeout = new TimeSpan(0, 0, 20);
                System.ServiceModel.EndpointAddress remoteAddress = new System.ServiceModel.EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/RSSFeeds");
                m_pipeFactory = new System.ServiceModel.ChannelFactory<IRSSFeeds>(netpipeBind, remoteAddress);
                // CreateChannel only builds a proxy. WCF opens the pipe on the first operation
                // call, so a service that is not running usually shows up there rather than in
                // this try block.
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                // The half-built factory is released before the failure is wrapped, so
                // m_bConnected stays false and the next call starts over.
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Fabrikam DAL Service", ex);
            }
            m_bConnected = true;
        }

        /// <summary>
        /// Every service method calls this to reconnect on demand. It never attaches the
        /// authentication behavior, so a channel rebuilt here after a fault carries none, even when
        /// InitConnection created the first one.
        /// </summary>
        protected void CheckConnection()
        {
            m_bConnected = false;
            if (m_pipeProxy != null)
                Dispose();

            try
            {
                System.ServiceModel.NetNamedPipeBinding netpipeBind = new System.ServiceModel.NetNamedPipeBinding();
                netpipeBind.MaxReceivedMessageSize = System.Int32.MaxValue;
                netpipeBind.SendTimeout = new TimeSpan(0, 0, 20);
                System.ServiceModel.EndpointAddress remoteAddress = new System.ServiceModel.EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/RSSFeeds");
                m_pipeFactory = new System.ServiceModel.ChannelFactory<IRSSFeeds>(netpipeBind, remoteAddress);
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Fabrikam DAL Service", ex);
            }
            m_bConnected = true;
        }

        public void InitConnection(string dvUser, string cnxId)
        {
            m_bConnected = false;
            if (m_pipeProxy != null)
                Dispose();

            try
            {
                System.ServiceModel.NetNamedPipeBinding netpipeBind = new System.ServiceModel.NetNamedPipeBinding();
                // These binding settings are the same in all three connection methods; changing
                // one without the others would make authenticated and rebuilt channels behave
                // differently.
                netpipeBind.MaxReceivedMessageSize = System.Int32.MaxValue;
                netpipeBind.SendTimeout = new TimeSpan(0, 0, 20);
                System.ServiceModel.EndpointAddress remoteAddress = new System.ServiceModel.EndpointAddress("net.pipe://localhost/ZalviRoDriverService/Secure/RSSFeeds");
                m_pipeFactory = new System.ServiceModel.ChannelFactory<IRSSFeeds>(netpipeBind, remoteAddress);
                ZalviRoAuthentBehavior zalviro_auth_behavior = new ZalviRoAuthentBehavior(dvUser, cnxId);
                // The behavior is added before CreateChannel because the endpoint's behaviors are
                // applied when the factory opens and builds the channel.
                m_pipeFactory.Endpoint.Behaviors.Add(zalviro_auth_behavior);
                m_pipeProxy = m_pipeFactory.CreateChannel();
            }
            catch (Exception ex)
            {
                Dispose();
                throw new ZalviRoDriverException("An exception occured when connecting to the Fabrikam DAL Service", ex);
            }
            m_bConnected = true;
        }

        #region IRSSFeedsManagement Membres

        #region Common



        public ICnDRSSFeed[] GetRSSFeeds(string company)
        {
            try
            {
                // Reconnects when the flag is false or the proxy is missing or faulted, for
                // example after Dispose or after an earlier call faulted the channel.
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                List<ZalviroRSSFeed> rssFeeds = new List<ZalviroRSSFeed>();
                CnDRSSFeed_wcf[] rssFeeds_wcf = m_pipeProxy.GetRSSFeeds(company);
                foreach (CnDRSSFeed_wcf rssFeed_wcf in rssFeeds_wcf)
                {
                    // Browsed and Hidden are not copied, so every feed returned here reports both
                    // as false.
                    rssFeeds.Add(new ZalviroRSSFeed(rssFeed_wcf.RSSID, rssFeed_wcf.PubDate, rssFeed_wcf.Link, rssFeed_wcf.Title, rssFeed_wcf.Description, rssFeed_wcf.ImageURL, rssFeed_wcf.Category, rssFeed_wcf.Company, rssFeed_wcf.Groups));
                }

                return rssFeeds.ToArray();

            }
            catch (Exception e)
            {
                string message = e.Message;
                // Exceptions reach the caller as they are, including the ZalviRoDriverException
                // from a failed reconnect; this method adds no wrapping of its own.
                throw e;
            }

        }

        public void RestoreDBRSSFeed(int rssFeed, DateTime pubDate, string link, string title, string description, string imageUrl, string category, string company, string groups)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // The argument order here is link, title, description, whereas AddRSSFeed and
                // UpdateRSSFeed put title and description before link.
                m_pipeProxy.RestoreDBRSSFeed(rssFeed, pubDate, link, title, description, imageUrl, category, company, groups);

            }
            catch (Exception e)
            {
                string message = e.Message;
                throw e;
            }

        }

        /// <summary>
        /// Dispose the wrapper (perform updates if needed)
        /// </summary>
        public void Dispose()
        {
            // Close the connection with the DAL
            if (m_pipeProxy != null)
            {
                // Close can throw CommunicationException or TimeoutException when the pipe is
                // broken or slow, and Abort then drops the factory without a graceful shutdown.
                // Exceptions of any other type propagate out of Dispose.
                if (m_pipeFactory != null)
                {
                    try
                    {
                        m_pipeFactory.Close();
                    }
                    catch (System.ServiceModel.CommunicationException)
                    {
                        m_pipeFactory.Abort();
                    }
                    catch (System.TimeoutException)
                    {
                        m_pipeFactory.Abort();
                    }
                    m_pipeFactory = null;
                }
                // With the proxy cleared, IsChannelFaulted reports true, which makes the next
                // service call reconnect.
                m_pipeProxy = null;
            }
            // The flag is cleared even when no proxy existed, so a second Dispose just leaves the
            // object disconnected.
            m_bConnected = false;

        }

        /// <summary>
        /// A missing proxy, or one that is not an ICommunicationObject, counts the same as a
        /// faulted channel, so callers reconnect in all three cases.
        /// </summary>
        private bool IsChannelFaulted()
        {
            System.ServiceModel.ICommunicationObject channel = m_pipeProxy as System.ServiceModel.ICommunicationObject;
            return channel == null || channel.State == System.ServiceModel.CommunicationState.Faulted;
        }

        //
        //Secure method section
        //
        public ICnDRSSFeed[] GetUserRSSFeeds(string company, string userID, string[] groups, int topN)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                List<ZalviroRSSFeed> rssFeeds = new List<ZalviroRSSFeed>();
                // topN is always sent as a non-null value, so the service always receives a limit:
                // topN 10 passes 10, and topN 0 passes 0 rather than no limit.
                CnDRSSFeed_wcf[] rssFeeds_wcf = m_pipeProxy.GetUserRSSFeeds(company, userID, groups, new Nullable<int>(topN));
                foreach (CnDRSSFeed_wcf rssFeed_wcf in rssFeeds_wcf)
                {
                    ZalviroRSSFeed rssFeed = new ZalviroRSSFeed(rssFeed_wcf.RSSID, rssFeed_wcf.PubDate, rssFeed_wcf.Link, rssFeed_wcf.Title, rssFeed_wcf.Description, rssFeed_wcf.ImageURL, rssFeed_wcf.Category, rssFeed_wcf.Company, rssFeed_wcf.Groups);
                    // Unlike GetRSSFeeds, this copies the per-user flags from the service reply
                    // onto each feed.
                    rssFeed.Browsed = rssFeed_wcf.Browsed;
                    rssFeed.Hidden = rssFeed_wcf.Hidden;
                    rssFeeds.Add(rssFeed);
                }

                return rssFeeds.ToArray();

            }
            catch (Exception e)
            {
                string message = e.Message;
                throw e;
            }

        }

        public int AddRSSFeed(string company, DateTime pubDate, string title, string description, string link, string imageUrl, string category, string groups)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // Returns the integer the service sends back, unchanged.
                return m_pipeProxy.AddRSSFeed(company, pubDate, title, description, link, imageUrl, category, groups);
            }
            catch (Exception e)
            {
                string message = e.Message;
                throw e;
            }
        }

        public void DeleteRSSFeed(int rssID)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                m_pipeProxy.DeleteRSSFeed(rssID);
            }
            catch (Exception e)
            {
                string message = e.Message;
                throw e;
            }
        }

        public void UpdateRSSFeed(int rssID, DateTime pubdate, string title, string description, string link, string imageurl, string category, string groups)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                m_pipeProxy.UpdateRSSFeed(rssID, pubdate, title, description, link, imageurl, category, groups);

            }
            catch (Exception e)
            {
                string message = e.Message;
                throw e;
            }
        }
        //
        // rssFeed validation
        // 
        public void HideRssFeed(int rssID, string user)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // The feed and news variants (HideRssFeed and HideRssNew, and so on) call distinct
                // service operations with identical arguments. The wrapper passes rssID and user
                // through without change.
                m_pipeProxy.HideRssFeed(rssID, user);
            }
            catch (Exception e)
            {
                string message = e.Message;
                throw e;
            }
        }

        public void RestoreRssFeed(int rssID, string user)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                m_pipeProxy.RestoreRssFeed(rssID, user);
            }
            catch (Exception e)
            {
                string message = e.Message;
                throw e;
            }
        }

        public void BrowseRssFeed(int rssID, string user)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                m_pipeProxy.BrowseRssFeed(rssID, user);
            }
            catch (Exception e)
            {
                string message = e.Message;
                throw e;
            }
        }

        //
        // RssNew Validation
        // 
        public void HideRssNew(int rssID, string user)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                m_pipeProxy.HideRssNew(rssID, user);
            }
            catch (Exception e)
            {
                string message = e.Message;
                throw e;
            }
        }

        public void RestoreRssNew(int rssID, string user)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                m_pipeProxy.RestoreRssNew(rssID, user);
            }
            catch (Exception e)
            {
                string message = e.Message;
                throw e;
            }
        }

        public void BrowseRssNew(int rssID, string user)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                m_pipeProxy.BrowseRssNew(rssID, user);
            }
            catch (Exception e)
            {
                string message = e.Message;
                throw e;
            }
        }

        public void PurgeRssFeeds(DateTime before)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // The cutoff is forwarded as given; the service decides which entries fall before
                // it.
                m_pipeProxy.PurgeRssFeeds(before);
            }
            catch (Exception e)
            {
                string message = e.Message;
                throw e;
            }
        }

        public bool IsRssNewHidden(int rssID, string user)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                // The hidden state is asked of the service on each call; nothing is cached in this
                // wrapper.
                return m_pipeProxy.IsRssNewHidden(rssID, user);
            }
            catch (Exception e)
            {
                string message = e.Message;
                throw e;
            }
        }

        public bool IsRssNewBrowsed(int rssID, string user)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                return m_pipeProxy.IsRssNewBrowsed(rssID, user);
            }
            catch(Exception e)
            {
                string message = e.Message;
                throw e;
            }
        }

        /// <summary>
        /// This takes identifiers as strings, unlike the int rssID used by the other per-entry
        /// methods.
        /// </summary>
        public void PurgeRssNewStatus(string[] rssIDs)
        {
            try
            {
                if (!m_bConnected || IsChannelFaulted())
                    CheckConnection();

                m_pipeProxy.PurgeRssNewStatus(rssIDs);
            }
            catch(Exception e)
            {
                string message = e.Message;
                throw e;
            }
        }
        #endregion

        #endregion
    }
}
